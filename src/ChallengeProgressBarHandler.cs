/*
 * Rebuilds a row of progress blocks under a layout root and sets a "current / total" label.
 */
using UnityEngine;
using UnityEngine.UI;
using Warzone.Analytics;

public class ChallengeProgressBarHandler : MonoBehaviour
{
    [SerializeField]
    private HorizontalLayoutGroup progressBarRoot;
    [SerializeField]
    private ChallengeProgressBlockHandler progressBarBlockPrefab;
    [SerializeField]
    private Text missionProgressTF;

    public void Initialise(int totalMissions, int currentMission)
    {
        if (progressBarRoot != null)
        {
            int progressBlockCount = progressBarRoot.gameObject.transform.childCount;
            if (progressBlockCount > 0)
            {
                // Destroy takes effect at the end of the frame, so the old blocks are still
                // children while the new ones are added.
                for (int i = progressBlockCount - 1; i >= 0; i--)
                {
                    Destroy(progressBarRoot.gameObject.transform.GetChild(i).gameObject);
                }

            }

            for (int i = 0; i < totalMissions; i++)
            {
                ChallengeProgressBlockHandler newProgressBlock = Instantiate(progressBarBlockPrefab);
                newProgressBlock.gameObject.transform.SetParent(progressBarRoot.gameObject.transform, false);

                // Blocks below currentMission are filled, e.g. total 5 and current 2 fills blocks
                // 0 and 1 and labels "2 / 5".
                newProgressBlock.Initialise(i < currentMission, totalMissions);
            }
        }
        missionProgressTF.text = currentMission.ToString() + " / " + totalMissions.ToString();
    }
}
