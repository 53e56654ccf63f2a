/*
 * Result of opening a lucky box: card drops grouped by string key, soft and hard currency, and a
 * bonus rate.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpenLuckyBoxResultData
{
    public string boxID { get; set; }

    public string name { get; set; }

    public Dictionary<string, List<luckyBoxCardInfo>> cardDrops { get; set; }

    public int sc { get; set; }

    public int hc { get; set; }

    public float bonusRate { get; set; }
}
