/*
 * Plain holder for one clan's ID, name, description, owner, rank, player count, trophies, emblem,
 * minimum trophies and privacy flag.
 */
using UnityEngine;

public class ClanData {

    public string clanID{ get; set; }
    public string clanName{ get; set; }
    public string clanDescription{ get; set; }
    public string ownerID{ get; set; }
    public int rank{ get; set; }
    public int playerCount{ get; set; }
    public int trophies{ get; set; }
    public int emblemID{ get; set; }
    public int minTrophies{ get; set; }
    public bool isPrivate{ get; set; }
}
