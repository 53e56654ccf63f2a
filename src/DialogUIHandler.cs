/*
 * Manages a list of dialog boxes spawned from a prefab under this object, showing a dark backdrop
 * while any box exists and raising events as messages finish or all boxes close. Setup must run
 * before ShowDialogBox, which builds a box from its config and adds it to the list. AddNextStepMsg
 * feeds further messages into the first box. A box reports back through ProcessNextStep, and that
 * ends in Hide once the box says its message was the last. Awake stores the instance in the static
 * Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogUIHandler : MonoBehaviour
{
  public GameObject DarkBackground;
  public GameObject DialogBoxPrefab;

  public static DialogUIHandler Instance;

  /// <summary>
  /// Both events start with an empty handler, so they can be raised without a null check even when
  /// nobody subscribes.
  /// </summary>
  public event Action OnCurrentDialogMessageFinished = () => { };
  public event Action OnHideDialogBoxes = () => { };

  private List<DialogBoxUIElementHandler> DialogBoxes;

  /// <summary>
  /// This is always the first box added. It throws if the list is empty, so AddNextStepMsg needs an
  /// earlier ShowDialogBox.
  /// </summary>
  private DialogBoxUIElementHandler CurrentDialogBox
  {
    get { return DialogBoxes[0]; }
  }

  public void Awake()
  {
    Instance = this;
  }

  public void Setup()
  {
    // Replacing the list drops track of any boxes it held without destroying them.
    DialogBoxes = new List<DialogBoxUIElementHandler>();
  }

  public void ShowDialogBox(DialogBoxContentConfig config)
  {
    var boxHandler = CreateDialogBoxElement();
    boxHandler.Setup(config);

    DialogBoxes.Add(boxHandler);

    TestForBackgroundVisibility();
  }

  public void AddNextStepMsg(DialogBoxContentConfig config)
  {
    CurrentDialogBox.AppendNewMessage(config);
  }

  public void ProcessNextStep(DialogBoxUIElementHandler dialogBoxUIElementHandler)
  {
    // The finished event fires on every step before any hiding, so listeners see the last message
    // finish before OnHideDialogBoxes.
    OnCurrentDialogMessageFinished();

    if (dialogBoxUIElementHandler.WasLastMessage)
    {
      Hide();
    }
  }

  public void Hide()
  {
    foreach (var dialogBox in DialogBoxes)
    {
      Destroy(dialogBox.gameObject);
    }

    // The list is cleared before the visibility check, so the count is zero and the backdrop turns
    // off.
    DialogBoxes.Clear();
    TestForBackgroundVisibility();
    OnHideDialogBoxes();
  }

  private void TestForBackgroundVisibility()
  {
    DarkBackground.SetActive(DialogBoxes.Count > 0);
  }

  private DialogBoxUIElementHandler CreateDialogBoxElement()
  {
    var newElement = Instantiate(DialogBoxPrefab);
    // Reparenting first, then resetting scale and anchored position, puts the box at the parent's
    // anchor at unit scale whatever the prefab stored.
    newElement.transform.SetParent(transform);

    var rectTransform = newElement.transform as RectTransform;
    rectTransform.localScale = new Vector3(1f, 1f, 1f);
    rectTransform.anchoredPosition = new Vector3(0f, 0f, 0f);

    return newElement.GetComponent<DialogBoxUIElementHandler>();
  }

  public void ShowTestMessage()
  {
    // The list is recreated first, so boxes already showing are no longer tracked by Hide.
    Setup();

    DialogBoxContentConfig newConfig = new DialogBoxContentConfig()
    {
      Message = "Blahkeks und so weiter echt jetzt wie lang soll das hier gehen?",
      HeadType = TalkingHeadType.Cara,
      HeadPosition = ContentHorizontalPosition.Left,
      DialogPosition = DialogBoxPosition.Center,
      IsLastMsg = true,
    };

    ShowDialogBox(newConfig);
  }
}
