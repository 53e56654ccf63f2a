/*
 * Plays menu music and named UI and in-game sounds through AudioSources assigned in the inspector.
 * The first instance to run Start becomes the static instance, survives scene loads and applies
 * the saved mute setting. It also hooks menu music to GameManager's menu and match-scene events.
 * Any later copy destroys its own GameObject. Sounds are looked up by id in the two mapping lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public enum UISounds
    {
        NormalButton = 0,
        UnitClicked,
        CloseButton,
        PurchaseButton,
        Upgrade,
        MapInit,
        MapSwitch,
        Reward,
        SwitchMission
    };

    public enum IngameSounds
    {
        ShortBeforeOvertime,
        ShortBeforeEnd
    }

    [Serializable]
    public struct SoundIdToAudioSourceMapping
    {
        public UISounds UISoundId;
        public AudioSource AudioSource;
    }

    [Serializable]
    public struct GameSoundIdToAudioSourceMapping
    {
        public IngameSounds GameSoundID;
        public AudioSource AudioSource;
    }

    /// <summary>
    /// Lists filled in the inspector that link each sound id to the AudioSource that plays it.
    /// </summary>
    public List<SoundIdToAudioSourceMapping> Mapping;
    public List<GameSoundIdToAudioSourceMapping> GameSoundMapping;

    [SerializeField]
    private AudioSource MenuBackgroundMusic;

    // Use this for initialization
    void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);

            // MuteSound set to 0, which is also PlayerPrefs' default when the key is unset, leaves
            // audio running. Any other value pauses all audio through AudioListener.pause.
            bool AreMutePrefsSet = PlayerPrefs.GetInt("MuteSound") == 0;

            AudioListener.pause = !(AreMutePrefsSet);

            if (GameManager.Instance != null)
            {
                // If GameManager does not exist yet, these events are never hooked, and menu music
                // does not follow scene changes.
                GameManager.Instance.OnMenuLoaded += startMenuBGM;
                GameManager.Instance.OnMatchSceneLoaded += stopMenuBGM;
            }
            else
            {
                Debug.LogWarning("GameManager.Instance was null, cannot trigger sound");
            }

            
        }
        else if (instance != this)
            Destroy(this.gameObject);

    }

    void startMenuBGM()
    {
        // The isPlaying checks keep repeated menu events from restarting music that is already
        // playing.
        if (!MenuBackgroundMusic.isPlaying)
        {
            MenuBackgroundMusic.Play();
        }
    }

    void stopMenuBGM()
    {
        if (MenuBackgroundMusic.isPlaying)
        {
            MenuBackgroundMusic.Stop();
        }
    }

    public void PlayUISound(UISounds sound)
    {
        // When no entry matches, List.Find returns a default struct whose AudioSource is null, so
        // Play throws. With duplicate ids, the first entry is used.
        SoundIdToAudioSourceMapping mapping = Mapping.Find(x => x.UISoundId == sound);
        mapping.AudioSource.Play();
    }

    public void PlayIngameSound(IngameSounds sound)
    {
        // Uses the same lookup rules as PlayUISound, applied to GameSoundMapping.
        GameSoundIdToAudioSourceMapping mapping = GameSoundMapping.Find(x => x.GameSoundID == sound);
        mapping.AudioSource.Play();
    }

    public void StopIngameSound(IngameSounds sound)
    {
        GameSoundIdToAudioSourceMapping mapping = GameSoundMapping.Find(x => x.GameSoundID == sound);
        // Uses the same lookup, so it stops the same source that PlayIngameSound started.
        mapping.AudioSource.Stop();
    }
}
