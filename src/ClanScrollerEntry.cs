/*
 * One row in a clan list showing name, trophies, member count and optionally rank; clicking it
 * opens the shared info popup with the row's clan, join permission and join callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class ClanScrollerEntry : MonoBehaviour
{
    [SerializeField]
    private Text    clanNameTF;

    [SerializeField]
    private Text    clanTrophiesTF;

    [SerializeField]
    private Text    clanMemberTF;

    [SerializeField]
    private Text    clanRankTF;

    private ClanData data;
    private Action<string> joinFunction;

    [SerializeField]
    private ClanInfoPopup infoPopup;

    private bool bCanJoin;

    public void Initialise(ClanData data, ClanInfoPopup infoPopup, Action<string> joinFunction, bool bCanJoin = true,bool bShowRank = true)
    {
        this.data               = data;
        // The serialized popup reference is replaced by the one passed in.
        this.infoPopup          = infoPopup;
        this.joinFunction       = joinFunction;
        this.bCanJoin           = bCanJoin;

        clanNameTF.text         = data.clanName;
        clanTrophiesTF.text     = data.trophies.ToString();
        clanMemberTF.text       = data.playerCount.ToString() + " / 100";
        // With bShowRank false the rank label is blanked rather than hidden.
        clanRankTF.text         = bShowRank ? data.rank.ToString() : string.Empty;
    }

    public void OnClick()
    {
        this.infoPopup.Initialise(this.data, bCanJoin, this.joinFunction);
    }
}
