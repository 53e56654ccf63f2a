/*
 * Counts achievement-relevant events during one match in its own data collection and, when the
 * match ends, merges them into the persistent AchievementDataCollectorHandler singleton. It
 * subscribes to the level's entity-created and match-ended events in Initialise, so Level.Instance
 * must exist when Start runs.
 */
using UnityEngine;

public class AchievementDataMatchCollector : DataCollectorHandlerBase {
    void Start() {
        Initialise();
    }

    public override void Initialise() {
        base.Initialise();

        Collection = new DataCollection();
        Collection.Setup();

        Level.Instance.OnEntityCreated += HandleEntityCreated;
        Level.Instance.OnMatchEnded += HandleMatchEnded;
    }

    private void HandleMatchEnded(int ignoredPoints, int otherIgnoredPoints) {
        // The merge below relies on the persistent singleton already existing; this log shows
        // whether it does.
        Debug.LogWarning("Achievement Data Collecot instance is null? " + (AchievementDataCollectorHandler.Instance == null));

        IncreasePlayedMatches();

        //merge data into data collector
        AchievementDataCollectorHandler.Instance.MergeDataIntoCollection(Collection);
    }

    private void IncreasePlayedMatches() {
        // The scene name is checked for Siege, then Domination, then Conquest, and only the first
        // match is counted; scenes matching none add nothing.
        if (GameManager.Instance.CurrentMatchConfig.MatchScene.Contains("Siege")) {
            Collection.IncreaseInt("SiegeMatchesPlayed", 1);
        } else if (GameManager.Instance.CurrentMatchConfig.MatchScene.Contains("Domination")) {
            Collection.IncreaseInt("DominationMatchesPlayed", 1);
        } else if (GameManager.Instance.CurrentMatchConfig.MatchScene.Contains("Conquest")) {
            Collection.IncreaseInt("ConquestMatchesPlayed", 1);
        }
    }

    private void HandleEntityCreated(Entity createdEntity, Entity ignoredMaster) {
        // Only units owned by the local player's faction whose id matches one of that player's
        // hero unit ids are counted.
        if (createdEntity.Model.PlayerSlotBelongingTo == GameManager.Instance.PlayerFaction && Level.Instance.LocalPlayer.HeroMechanic.StringEqualsAnyHeroUnitId(createdEntity.EntityId)) {
            Collection.IncreaseInt("HeroUnitsSpawned", 1);
        }
    }
}
