/*
 * A UI label that follows a unit, showing its localized name and energy cost, and switching
 * between two energy icons depending on whether the local player can afford the unit. It stops
 * checking after cards are played successfully or when the cost is zero. It destroys itself when
 * the unit's ghost is removed or the unit is destroyed instantly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitInfoElementHandler : EntityFollowingUIElement
{
    public Text TxtEnergyCost;
    public Text TxtUnitname;
    public Vector2 UnitOffset;
    public List<GameObject> EnergyIcons;

    private Entity TargetEntity;

    private bool CheckForEnoughEnergy;

    private int EntityCost
    {
        get { return TargetEntity.Model.EntityConfig.CPCost;}
    }

    public void Setup(Entity targetEntity)
    {
        SetupFollowedEntity(targetEntity);
        TargetEntity = targetEntity;
        TxtEnergyCost.text = EntityCost.ToString();
        TxtUnitname.text = StringUtility.GetLocalizedString(targetEntity.Model.EntityConfig.UniqueID + "_name");

        // Single-digit costs move each energy icon 11 units to the left.
        if(EntityCost < 10)
        {
            EnergyIcons.ForEach(x => { x.transform.localPosition += new Vector3(-11.0f, 0, 0); });
        }

        targetEntity.Model.OnGhostRemove += DestroyElement;
        targetEntity.Model.OnInstantDestroy += DestroyElement;

        // The inspector offset is copied into the mapper as a world-space offset with z = 0.
        WorldPosMapper.UnitOffset = (Vector3)UnitOffset;

        // EnergyIcons needs at least two entries: index 0 shows when the unit is affordable and
        // index 1 when energy is short.
        if(Level.Instance.LocalPlayer.CurrentEnergyPoints < EntityCost)
        {
            EnergyIcons[0].SetActive(false);
            EnergyIcons[1].SetActive(true);
        }

        CheckForEnoughEnergy = true;

        // A free unit hides the cost display and is never checked again.
        if(EntityCost == 0)
        {
            EnergyIcons.ForEach(x => { x.SetActive(false); });
            TxtEnergyCost.gameObject.SetActive(false);
            CheckForEnoughEnergy = false;
        }

        Level.Instance.OnCardsPlayedSuccessfull += CardsPlayedSuccessfull;
    }

    void CardsPlayedSuccessfull(List<string> List, int energy)
    {
        // Unsubscribes on the first successful play and stops the per-frame check, so the icons
        // stay as last set.
        Level.Instance.OnCardsPlayedSuccessfull -= CardsPlayedSuccessfull;
        CheckForEnoughEnergy = false;
    }

    private void DestroyElement(Entity targetEntity)
    {
        targetEntity.Model.OnGhostRemove -= DestroyElement;
        targetEntity.Model.OnInstantDestroy -= DestroyElement;

        Destroy(gameObject);
    }

    void Update()
    {
        UpdateUIElementPosition();

        if (CheckForEnoughEnergy)
        {
            if(Level.Instance.LocalPlayer.CurrentEnergyPoints < EntityCost)
            {
                EnergyIcons[0].SetActive(false);
                EnergyIcons[1].SetActive(true);
            }
            else
            {
                EnergyIcons[0].SetActive(true);
                EnergyIcons[1].SetActive(false);
            }
        }
    }
}
