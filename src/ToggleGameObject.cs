/*
 * Shows one of two objects: activeIcon when the flag is true, otherwise inactiveIcon.
 */
using UnityEngine;


public class ToggleGameObject : MonoBehaviour
{
  [SerializeField] GameObject activeIcon;
  [SerializeField] GameObject inactiveIcon;

  public void Initialise(bool bActive)
  {
    activeIcon.SetActive(bActive);
    inactiveIcon.SetActive(!bActive);
  }

}
