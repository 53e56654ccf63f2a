/*
 * Plays a warning sound once, when less than 10 seconds remain. Overtime and regular time each
 * have their own sound and played flag. When the game is over, it stops whichever warnings were
 * played. It subscribes to Level events in Start, so Level.Instance must exist by then.
 */
using UnityEngine;

public class InGameSoundHandler : MonoBehaviour {

    bool nearlyOvertimeSoundPlayed = false;
    bool nearlyEndSoundPlayed = false;

	// Use this for initialization
	void Start () {
        Level.Instance.OnGameTimeChanged += HandleGameTimeChanged;
        Level.Instance.OnGameStateChanged += HandleGameStateChanged;
    }
	
	private void HandleGameTimeChanged(float time)
    {

        // The state is checked on every tick, so after the regular-time warning has played,
        // overtime can still play its own warning once.
        if(Level.Instance.CurrentGameState == GameState.Overtime)
        {
            if(time < 10 && !nearlyOvertimeSoundPlayed)
            {
                SoundManager.instance.PlayIngameSound(SoundManager.IngameSounds.ShortBeforeOvertime);
                nearlyOvertimeSoundPlayed = true;
            }
        }
        else
        {
            if(time < 10 && !nearlyEndSoundPlayed)
            {
                SoundManager.instance.PlayIngameSound(SoundManager.IngameSounds.ShortBeforeEnd);
                nearlyEndSoundPlayed = true;
            }
        }
    }

    private void HandleGameStateChanged(GameState state)
    {
        if(state == GameState.Over)
        {
            // Only sounds that were started are stopped.
            if(nearlyOvertimeSoundPlayed)
            {
                SoundManager.instance.StopIngameSound(SoundManager.IngameSounds.ShortBeforeOvertime);
            }

            if(nearlyEndSoundPlayed)
            {
                SoundManager.instance.StopIngameSound(SoundManager.IngameSounds.ShortBeforeEnd);
            }
        }
    }
}
