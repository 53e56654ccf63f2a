/*
 * Hero mechanics link a player to a commander's hero data and feed the player's hero energy. Setup
 * must run first. It stores the commander id and the player, gives the player a permanent additive
 * HeroEnergyGenerationSpeed stat mod taken from the commander's fill-up speed, and loads the
 * charge thresholds, per-stage unit ids and level multiplier. Subclasses extend Setup to subscribe
 * to events and pass amounts to FillupHeroEnergie.
 */
using System.Collections.Generic;
using System;

public interface IHeroMechanic
{
    List<string> HeroUnitIdsPerStage { get; }
    List<float> HeroChargeThresholds { get; }
    List<float> HeroPowerPerStage { get; }
    List<float> HeroSizesPerStage { get; }
    float HeroPercentageLevelMultiplikator { get; }
    string HeroUnitForCurrentStage { get; }

    void Setup(Player player, string commanderId);
    void IncreaseHeroEnergie();
    bool StringEqualsAnyHeroUnitId(String entityId);

    void Destroy();
}

public abstract class HeroMechanicBase : IHeroMechanic
{
    protected Player TargetPlayer;

    protected HeroMechanicBase() { }

    string CommanderId { get; set; }
    /// <summary>
    /// Looked up on every access, so it needs CommanderId from Setup and a matching commander
    /// entry.
    /// </summary>
    CommanderData CommanderData { get { return GlobalAppData.instance.commanderDataDictionary[CommanderId]; } }

    public List<string> HeroUnitIdsPerStage { get; private set; }

    public string HeroUnitForCurrentStage
    {
        // Stages are numbered from 1: stage 1 reads index 0, and stage 0 or a stage past the end
        // of the list throws.
        get { return HeroUnitIdsPerStage[TargetPlayer.HeroUnitStage - 1]; }
    }
    public List<float> HeroChargeThresholds { get; private set; }
    public List<float> HeroPowerPerStage { get; private set; }
    public List<float> HeroSizesPerStage { get; private set; }
    public float HeroPercentageLevelMultiplikator { get; private set; }

    public virtual void Setup(Player player, string commanderId)
    {
        CommanderId = commanderId;
        TargetPlayer = player;
        // Needs CommanderId from the line above, since the generation speed is looked up through
        // it.
        TargetPlayer.AddStatMod(GetHeroEnergieGenerationSpeed(), TargetPlayer.GetPlayerOriginDef());
        HeroChargeThresholds = CommanderData.GetAllHeroCharges();
        HeroUnitIdsPerStage = CommanderData.GetAllHeroUnitIds();
        HeroPercentageLevelMultiplikator = CommanderData.heroPercentageLevelMultiplikator;
    }

    protected StatModDefinition GetHeroEnergieGenerationSpeed()
    {
        float heroEnergyGenSpeed = GlobalAppData.instance.commanderDataDictionary[CommanderId].heroPercentageFillupSpeed;
        StatModDefinition heroGen = GetHeroEnergyGenerationSpeedWithValue(heroEnergyGenSpeed);
        return heroGen;
    }

    public static StatModDefinition GetHeroEnergyGenerationSpeedWithValue(float val)
    {
        return new StatModDefinition()
        {
            StatName = "HeroEnergyGenerationSpeed",
            Value = val,
            Type = StatModType.Permanent,
            InfluenceType = StatModInfluenceType.Additional,
            InfluenceTarget = InfluenceTarget.Player,
            Duration = 0
        };
    }

    public virtual void IncreaseHeroEnergie()
    {
        // Adds the stat mod stored under this id to the player; subclasses may override this to
        // change or skip it.
        StatModDefinition heroEnergyNormal = StatModData.GetStatModDefForId("smd_13", 0, 1);
        TargetPlayer.AddStatMod(heroEnergyNormal, TargetPlayer.GetPlayerOriginDef());
    }

    protected void FillupHeroEnergie(FillUpType fillUpType, float value = 0)
    {
        // No energy is gained while a hero unit is on the field.
        if (TargetPlayer.HasHeroUnitOnField) return;
        switch (fillUpType)
        {
            case FillUpType.ByAmount:
                TargetPlayer.FillupHeroEnergyByAmount(value);
                break;
            case FillUpType.ByGenSpeed:
                TargetPlayer.FillupHeroEnergy();
                break;
            case FillUpType.ByRelativeAmount:
                TargetPlayer.FillupHeroEnergyRelativeByAmount(value);
                break;
        }
    }

    /// <summary>
    /// Exact, case-sensitive match against every stage's unit id; requires Setup.
    /// </summary>
    public bool StringEqualsAnyHeroUnitId(string entityId)
    {
        foreach (string heroUnitId in HeroUnitIdsPerStage)
        {
            if (heroUnitId == entityId)
            {
                return true;
            }
        }
        return false;
    }

    public virtual void Destroy(){ }
}
