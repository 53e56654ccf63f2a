/*
 * Serializable prize row: itemID and amount for ladder positions between minPos and maxPos.
 */
using System;
using UnityEngine;

[Serializable]
public class LadderPrizeInfo
{
    public int maxPos;
    public int minPos;
    public string itemID;
    public int amount;
}
