/*
 * Serializable bundle pairing a unitData with its CardCollectionInfo and UpgradeCostData.
 */
using System;

[Serializable]
public class UpgradeInformation
{
    public unitData unit;

    public CardCollectionInfo cardInfo;

    public UpgradeCostData upgInfo;
}
