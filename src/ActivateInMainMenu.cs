/*
 * Holds a target object and a scene-name constant; Start performs no work.
 */
using Assets.Scripts.Services.Settings;
using UnityEngine;

public class ActivateInMainMenu : MonoBehaviour {
    const string MAIN_MENU_NAME = "IntroScene";
    public GameObject Target;

    void Start() {
    }
}
