/*
 * List of UpgradeCostData entries, empty by default, alongside a MaxLevel value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpgradeData
{
    public List<UpgradeCostData> upgradeCosts = new List<UpgradeCostData>();

    public int MaxLevel;
}
