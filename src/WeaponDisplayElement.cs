/*
 * Fills a weapon's stat rows from its attack data and a damage or heal projectile. Initialise
 * shows single values for a level or for the local player. InitialiseAndShowUpgrades passes
 * previous-level and current-level values so that each stat row can show the change. Stats that
 * don't apply to the projectile kind are set to zero.
 */
using UnityEngine;
using UnityEngine.UI;


public class WeaponDisplayElement : MonoBehaviour
{
  [SerializeField] Text weaponNameTF;
  [SerializeField] WeaponTargetDisplayHandler targetDisplayIcon;
  [SerializeField] StatDisplayElement rangeStat;
  [SerializeField] StatDisplayElement fireRateStat;
  [SerializeField] StatDisplayElement damageStat;
  [SerializeField] StatDisplayElement towerDamageStat;
  [SerializeField] StatDisplayElement areaDamageRadiusStat;
  [SerializeField] StatDisplayElement healAmountStat;
  [SerializeField] StatDisplayElement DPSStat;


  /// <summary>
  /// Hero units and opponents use the level-based totals, and anything else uses the local player's
  /// totals. A projectile that is neither damage nor heal gets only the name and the target icon.
  /// </summary>
  public void Initialise(IUniqueId projectile, attackData weapon, 
    bool bIsHeroUnit = false, bool bIsOpponent = false, int level = 0, float spellLifeTime = 0f)
  {
    weaponNameTF.text = StringUtility.GetLocalizedString(weapon.uniqueID);
    targetDisplayIcon.UpdateWeaponTargetIcon(weapon.bAttackGround, weapon.bAttackAir);


    if (projectile is damageData)
    {

      damageData _damage = projectile as damageData;
     
      float damage = bIsHeroUnit ? _damage.TotalDamage(level) : 
        bIsOpponent ? _damage.TotalDamage(level) : _damage.TotalDamageForLocalPlayer();

      rangeStat.Initialise(weapon.range);
      fireRateStat.Initialise(weapon.attackSpeed);
      damageStat.Initialise(damage);
      towerDamageStat.Initialise(bIsHeroUnit ? _damage.TotalTowerDamage(level) : bIsOpponent ? _damage.TotalTowerDamage(level) : _damage.TotalTowerDamageForLocalPlayer());
      areaDamageRadiusStat.Initialise(_damage.areaDamageRadius);

      // DPS divides damage by the spell lifetime when one is given, otherwise by attack speed;
      // e.g. 100 damage at attackSpeed 2 gives 50. A non-positive attack speed shows 0 either way.
      if(spellLifeTime > 0 )
        DPSStat.Initialise(weapon.attackSpeed > 0 ? damage / spellLifeTime : 0);
      else
        DPSStat.Initialise(weapon.attackSpeed > 0 ? damage / weapon.attackSpeed : 0);

      healAmountStat.Initialise(0);
    }
    else if(projectile is healData)
    {
      healData _heal = projectile as healData;
      rangeStat.Initialise(weapon.range);
      fireRateStat.Initialise(weapon.attackSpeed);
      healAmountStat.Initialise(bIsHeroUnit ? _heal.TotalHeal(level) : bIsOpponent ? _heal.TotalHeal(level) : _heal.TotalHealForLocalPlayer());

      DPSStat.Initialise(0);
      damageStat.Initialise(0);
      towerDamageStat.Initialise(0);
      areaDamageRadiusStat.Initialise(0);
    }
    
  }

  /// <summary>
  /// Compares level - 1 with level, e.g. level 3 shows the values for level 2 and level 3.
  /// </summary>
  public void InitialiseAndShowUpgrades(IUniqueId projectile, attackData weapon, int level, bool bAnimate = true,
    float spellLifeTime = 0f)
  {
    int currentLevel = level;
    int previousLevel = currentLevel - 1;

    weaponNameTF.text = StringUtility.GetLocalizedString(weapon.uniqueID);
    targetDisplayIcon.UpdateWeaponTargetIcon(weapon.bAttackGround, weapon.bAttackAir);


    if (projectile is damageData)
    {

      damageData _damage = projectile as damageData;

      rangeStat.Initialise(weapon.range, weapon.range, bAnimate);
      fireRateStat.Initialise(weapon.attackSpeed, weapon.attackSpeed, bAnimate);
      damageStat.Initialise(_damage.TotalDamage(previousLevel), _damage.TotalDamage(currentLevel), bAnimate);
      towerDamageStat.Initialise(_damage.TotalTowerDamage(previousLevel), _damage.TotalTowerDamage(currentLevel), bAnimate);
      areaDamageRadiusStat.Initialise(_damage.areaDamageRadius, _damage.areaDamageRadius, bAnimate);

      if (weapon.attackSpeed > 0)
      {
        // DPS here is rounded to the nearest int by adding 0.5 before truncating: 105 / 2 = 52.5
        // becomes 53.
        if (spellLifeTime > 0)
          DPSStat.Initialise((int)(_damage.TotalDamage(previousLevel) / spellLifeTime + 0.5f),
            (int)(_damage.TotalDamage(currentLevel) / spellLifeTime + 0.5f), bAnimate);
        else
        {
          DPSStat.Initialise((int)(_damage.TotalDamage(previousLevel) / weapon.attackSpeed + 0.5f),
            (int)(_damage.TotalDamage(currentLevel) / weapon.attackSpeed + 0.5f), bAnimate);

          Debug.Log(_damage.TotalDamage(previousLevel) + " / " + weapon.attackSpeed + " = " + (int)(_damage.TotalDamage(previousLevel) / weapon.attackSpeed + 0.5f));
        }
      }
      else
      {
        // Weapons with a non-positive attack speed get no DPS.
        DPSStat.Initialise(0);
      }
      healAmountStat.Initialise(0);
    }
    else if (projectile is healData)
    {
      healData _heal = projectile as healData;
      rangeStat.Initialise(weapon.range, weapon.range, bAnimate);
      fireRateStat.Initialise(weapon.attackSpeed, weapon.attackSpeed, bAnimate);
      healAmountStat.Initialise(_heal.TotalHeal(previousLevel), _heal.TotalHeal(currentLevel), bAnimate);

      // Heal weapons set every damage stat to zero.
      DPSStat.Initialise(0);
      damageStat.Initialise(0);
      towerDamageStat.Initialise(0);
      areaDamageRadiusStat.Initialise(0);
    }

  }
}
