/*
 * Health bar that tracks one entity. SetupForEntity subscribes to the entity's health, position
 * and destroy events, sizes the bar from max health, colours it by owner and picks a camera.
 * Health changes refresh the inherited FillBar values and slider. Position events and Update place
 * the bar inside the parent rect from the entity's viewport point. With the Remove destroy type, a
 * destroyed entity makes the bar unsubscribe and ask IngameUI to remove it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HealthBar : FillBar
{
  [SerializeField]
  List<Image> ImgHeroUnitIconsPerStage;

  [SerializeField]
  Image healthbar;
  [SerializeField]
  Image healthbarBG;
  [SerializeField]
  Text TxtHPs;
  [SerializeField]
  Text TxtLevel;
  [SerializeField]
  float absoluteHeight;
  [SerializeField]
  float relativeWidth;
  [SerializeField]
  float minimumWidth;

  private HPBarDestroyType DestroyType;
  private RectTransform ThisRectTrans;
  private RectTransform ParentRectTrans;
  public Entity ObservedEntity;
  private Camera ProjectedCamera;

  private bool isBuilding;
  private float maximumWidth = 100f;
  private PlayerSlot localSlot;

  [SerializeField]
  private float extraEnemyHeight = 5;

  void Update()
  {
    // Buildings skip per-frame placement until the game is over; their bars still move through
    // OnPositionChanged.
    if (isBuilding && Level.Instance.CurrentGameState != GameState.Over)
      return;

    UpdatePosition();
  }

  public void SetupForEntity(Entity entity, HPBarDestroyType destroyType, bool showHPText = false, Camera specifiedCam = null)
  {
    if (entity == null)
    {
      UnityEngine.Debug.LogWarning("Trying to create hpbar for destroyed entity.");
      return;
    }

    ObservedEntity = entity;
    isBuilding = ObservedEntity.Model.EntityConfig.UnitType == UnitType.Building;

    entity.Model.OnCurrentHealthChanged += HandleHealthChanged;
    entity.Model.OnPositionChanged += UpdatePosition;
    entity.Model.OnDestroyed += HandleEntityDestroyed;

    UpdateFillForEntity();
    // UpdateColor also sets localSlot, which UpdatePosition uses to choose friendly or enemy
    // offsets, so it must run before the final placement.
    UpdateColor(entity.Model.PlayerSlotBelongingTo);
    DestroyType = destroyType;

    base.transform.localScale = new Vector3(1, 1, 1);

    // Width grows with max health and is capped at 100; for example minimumWidth 20, relativeWidth
    // 10 and max health 5000 give 20 + 50000 / 1000 = 70.
    float width = Mathf.Min(minimumWidth + (entity.Model.MaxHealth * relativeWidth) / 1000, maximumWidth);

    base.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(width, absoluteHeight);
    TxtHPs.gameObject.SetActive(showHPText);
    TxtLevel.text = entity.Model.EntityConfig.Level.ToString();

    // The parent rect turns viewport fractions into local units in UpdatePosition, so the bar must
    // already be parented here.
    ParentRectTrans = base.transform.parent as RectTransform;
    ThisRectTrans = this.transform as RectTransform;

    Player observingPlayer = null;
    if (Level.Instance != null)
    {
      observingPlayer = Level.Instance.GetPlayerForSlot(entity.Model.PlayerSlotBelongingTo);
    }

    if (observingPlayer != null && observingPlayer.HeroMechanic.StringEqualsAnyHeroUnitId(entity.EntityId))
    {
      // The icon at the hero id's stage index is shown only for the owning player's hero units.
      int index = observingPlayer.HeroMechanic.HeroUnitIdsPerStage.FindIndex(x => x == entity.EntityId);
      ImgHeroUnitIconsPerStage[index].gameObject.SetActive(true);
    }

    ProjectedCamera = specifiedCam;

    // A null camera argument falls back to Camera.main.
    if (ProjectedCamera == null)
    {
      ProjectedCamera = Camera.main;
    }

    UpdatePosition();
  }

  /// <summary>
  /// Builds one "I" per unit, for example 3 gives "III"; zero or a negative amount gives an empty
  /// string.
  /// </summary>
  private string CreateHangarElementString(int amount)
  {
    string result = string.Empty;

    for (int i = 0; i < amount; i++)
    {
      result = result + "I";
    }
    return result;
  }

  private void HandleHealthChanged(Entity entity, float oldValue, float newValue, bool selfAfflicted)
  {
    UpdateFillForEntity();
  }

  public void UpdateColor(PlayerSlot currentSlot)
  {
    // Red is kept for any slot that is neither the local faction nor Neutral; without a
    // GameManager, Player1 counts as the local faction.
    Color plannedColor = Color.red;
    localSlot = currentSlot;
    PlayerSlot factionSlot = PlayerSlot.Player1;
    if (GameManager.Instance != null)
    {
      factionSlot = GameManager.Instance.PlayerFaction;
    }

    if (currentSlot == factionSlot)
    {
      plannedColor = Color.green;
    }
    else if (currentSlot == PlayerSlot.Neutral)
    {
      plannedColor = Color.yellow;
    }

    healthbar.color = plannedColor;
    plannedColor.a = 0.4f; // How bright should the background bar be.
    healthbarBG.color = plannedColor;
  }

  private void UpdateHealthBarVisibility(bool newState)
  {
    gameObject.SetActive(newState);
  }

  private void UpdateFillForEntity()
  {
    // These values feed FillBar's ratio; for example 250 health out of 1000 sets the slider to
    // 0.25.
    MaxValue = ObservedEntity.Model.MaxHealth;
    CurrentValue = ObservedEntity.Model.CurrentHealth.AsFloat();
    TxtHPs.text = ObservedEntity.Model.CurrentHealth.ToString();

    UpdateFill();
  }

  private void HandleEntityDestroyed(Entity ignoredEntity)
  {
    /// If FadeOut is selected the self destruct animation handles the destruction of the healthbar
    if (DestroyType == HPBarDestroyType.Remove)
    {
      ignoredEntity.Model.OnCurrentHealthChanged -= HandleHealthChanged;
      ignoredEntity.Model.OnPositionChanged -= UpdatePosition;
      ignoredEntity.Model.OnDestroyed -= HandleEntityDestroyed;

      IngameUI.Instance.RemoveHealthBar(this);
    }
}

  public void UpdatePosition()
  {
    Vector2 correctedMainCamViewportPos;

    if (ObservedEntity.Model.HPBarFollowsBody)
    {
      correctedMainCamViewportPos = ProjectedCamera.WorldToViewportPoint(ObservedEntity.Model.Body.transform.position);
    }
    else
    {
      correctedMainCamViewportPos = ProjectedCamera.WorldToViewportPoint(ObservedEntity.transform.position);
    }

    // Clamping keeps the bar on screen when the entity is not; for example viewport x 1.2 becomes
    // 0.98, then in a parent 1920 wide it lands at about 1881.6.
    correctedMainCamViewportPos.x = Mathf.Clamp(correctedMainCamViewportPos.x, 0.005f, 0.98f);
    correctedMainCamViewportPos.y = Mathf.Clamp(correctedMainCamViewportPos.y, 0.005f, 0.98f);

    correctedMainCamViewportPos.x *= ParentRectTrans.rect.width;
    correctedMainCamViewportPos.y *= ParentRectTrans.rect.height;

    // Owned units add Offset plus the entity's HPBarOffset. Others get lifted by extraEnemyHeight,
    // lose 1.3 times Offset plus HPBarOffset, and gain extraEnemyHPHeight. With Offset y 10,
    // HPBarOffset y 5, extra height 5 and zero enemy HP height, that is +15 for owned units and 5
    // − 13 − 5 = −13 for others.
    if (localSlot == GameManager.Instance.PlayerFaction)
    {
      correctedMainCamViewportPos += Offset + ObservedEntity.Model.HPBarOffset; ;
    }
    else
    {
      correctedMainCamViewportPos.y += extraEnemyHeight;
      correctedMainCamViewportPos -= ((1.3f * Offset) + ObservedEntity.Model.HPBarOffset);
      correctedMainCamViewportPos.y += ObservedEntity.Model.extraEnemyHPHeight;
    }

    ThisRectTrans.anchoredPosition = correctedMainCamViewportPos;
  }
}
