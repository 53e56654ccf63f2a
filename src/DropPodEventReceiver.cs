/*
 * Animation event hook that forwards a trooper spawn with this pod's index.
 */
using UnityEngine;

public class DropPodEventReceiver : MonoBehaviour
{
    public EntityControlBehaviour_DropPodHandler Handler;
    public int DropPodIndex;
    public void spawnTrooper()
    {
        Handler.SpawnTrooper(DropPodIndex);
    }
}
