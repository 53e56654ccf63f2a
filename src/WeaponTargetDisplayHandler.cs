using UnityEngine;

/// <summary>
/// Shows which targets a weapon can hit: the ground icon, the air icon, or the combined icon when
/// it hits both.
/// </summary>
public class WeaponTargetDisplayHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject groundIcon;
    [SerializeField]
    private GameObject airIcon;
    [SerializeField]
    private GameObject groundAndAirIcon;

    public void UpdateWeaponTargetIcon(bool attacksGround, bool attacksAir)
    {
        bool both = attacksGround && attacksAir;
        if (groundAndAirIcon != null)
        {
            groundAndAirIcon.SetActive(both);
        }
        if (groundIcon != null)
        {
            groundIcon.SetActive(attacksGround && !both);
        }
        if (airIcon != null)
        {
            airIcon.SetActive(attacksAir && !both);
        }
    }
}
