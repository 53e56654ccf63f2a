/// <summary>
/// Plain settable row: for one cardLevel it holds three integers, Amount, Gold and XP, for each of
/// four rarities, common, rare, epic and special, so twelve value columns sit beside the level.
/// </summary>
public class cardUpgradeMatrix
{
    public int cardLevel {
        set;
        get;
    }

    public int common_Amount {
        set;
        get;
    }

    public int common_Gold {
        set;
        get;
    }

    public int common_XP {
        set;
        get;
    }

    public int rare_Amount {
        set;
        get;
    }

    public int rare_Gold {
        set;
        get;
    }

    public int rare_XP {
        set;
        get;
    }

    public int epic_Amount {
        set;
        get;
    }

    public int epic_Gold {
        set;
        get;
    }

    public int epic_XP {
        set;
        get;
    }

    public int special_Amount {
        set;
        get;
    }

    public int special_Gold {
        set;
        get;
    }

    public int special_XP {
        set;
        get;
    }
}
