/*
 * Builds the arena overview list the first time the popup is enabled, one ArenaListElementsHandler
 * per entry in GlobalAppData's arena list.
 */
using UnityEngine;
using Com.Solnolio.Karma;

public class ArenaOverviewPopupHandler : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private ArenaListElementsHandler arenaListPrefab = null;
    [SerializeField]
    private Transform arenaListContainer = null;

    private bool setupDone = false;

    #endregion


    #region Life Time
    private void OnEnable()
    {
        // setupDone stops later enables from adding the rows again, so the list is not rebuilt if
        // the arena data changes.
        if (!setupDone)
        {
            foreach (arenaData _arenaData in GlobalAppData.instance.arenaDataList)
            {
                ArenaListElementsHandler arenaListObj = Instantiate(arenaListPrefab, arenaListContainer, false);
                arenaListObj.Initialise(_arenaData);
            }
            setupDone = true;
        }
    }
    #endregion
}
