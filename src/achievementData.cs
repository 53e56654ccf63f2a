using System.Collections.Generic;

/// <summary>
/// Achievement definition with one entry per step in each colon-delimited list. For example,
/// requirements "10:50:100" gives three steps.
/// </summary>
public class achievementData : baseData {

	public int steps { get; set; }
    public string descriptions { get; set; }
	public string requirements { get; set; }  //colon delimited
	public string iconId { get; set; }
	public string nameText { get; set; }
	public string reward1Amount { get; set; }
	public string reward2Amount { get; set; }
	public string trackedElement { get; set; }
	public string trackType { get; set; }
	public bool enabled { get; set; }
	public string googleAVMIDs { get; set; } 	//colon delimited list of avm ids per step in trophy
	public string iOSAVMIDs { get; set; }		//colon delimited list of avm ids per step in trophy

    public List<string> GetGoogleAVMIdPerStep()
    {
        return this.GetListFromValue<string>(googleAVMIDs);
    }
    public List<string> GetIOSAVMIdPerStep()
    {
        return this.GetListFromValue<string>(iOSAVMIDs);
    }
    public List<string> GetLocalizedDescriptionPerStep()
    {
        // Descriptions come from the localized string keyed by uniqueID plus "_description", not
        // from the descriptions field.
        string descriptionAVMs = StringUtility.GetLocalizedString(uniqueID + "_description");
        return this.GetListFromValue<string>(descriptionAVMs);
    }
    /// <summary>
    /// Requirements, such as "10:50:100", are parsed as ints, one target per step.
    /// </summary>
    public List<int> GetStepRequirements()
    {
        return this.GetListFromValue<int>(requirements);
    }
    public List<int> GetReward1AmountPerStep()
    {
        return this.GetListFromValue<int>(reward1Amount);
    }
    public List<int> GetReward2AmountPerStep()
    {
        return this.GetListFromValue<int>(reward2Amount);
    }
    public string GetLocalizedName()
    {
        return StringUtility.GetLocalizedString(uniqueID + "_name");
    }
}

/// <summary>
/// Client view of a single achievement's step, progress and reward.
/// </summary>
public class AchievementInfo
{
	public string Name;
	public string Description;
	public string IconID;
	public int CurrentStep;
	public int TotalSteps;
	public int CurrentProrgess;
	public int ProgressTarget;
	public bool Collected;
	public int RewardXPAmount;
	public int RewardHCAmount;
	public string TrackedElement;

	public float ProgressNormalized
	{
		// A ProgressTarget of 0 gives infinity or NaN here, not an exception. For example, 25 out
		// of 100 gives 0.25.
		get { return (float)CurrentProrgess / (float)ProgressTarget; }
	}

	public bool CanCollect
	{
		get { return CurrentProrgess >= ProgressTarget; }
	}

	/// <summary>
	/// Steps are zero-based, so an achievement is complete only when its last step is collected.
	/// For example, with 3 steps it needs CurrentStep 2.
	/// </summary>
	public bool Completed
	{
		get { return (CurrentStep == TotalSteps-1 && Collected); }
	}
}
