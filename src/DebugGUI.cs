using System;
using UnityEngine;

/// <summary>
/// Entry point of the in-game debug menu. Opening it shows the GameManagerDebugUIHandler (when
/// one is assigned) and raises OnDebugGUIOpened, which analytics use to flag the session.
/// Instance is created on first use when no scene holds one.
/// </summary>
public class DebugGUI : MonoBehaviour
{
    [SerializeField]
    private GameManagerDebugUIHandler debugMenu;

    public event Action OnDebugGUIOpened = () => { };

    public bool IsOpen { get; private set; }

    private static DebugGUI instance;

    public static DebugGUI Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<DebugGUI>();
            }
            if (instance == null)
            {
                GameObject go = new GameObject("DebugGUI");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DebugGUI>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        // A scene's entry with a menu takes over from one made on first use (by a match's analytics, say).
        if (instance == null || debugMenu != null)
        {
            instance = this;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Open()
    {
        if (debugMenu != null)
        {
            debugMenu.gameObject.SetActive(true);
            debugMenu.SetShowStatus(true);
        }
        IsOpen = true;
        OnDebugGUIOpened();
    }

    public void Close()
    {
        if (debugMenu != null)
        {
            debugMenu.SetShowStatus(false);
        }
        IsOpen = false;
    }
}
