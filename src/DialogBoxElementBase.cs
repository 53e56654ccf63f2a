using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A dialog box that types its message out character by character (in unscaled time, so it also
/// runs while a tutorial pauses the match). A tap on the box raises OnScreenClick; by default the
/// first tap shows the whole text and a tap on the finished text ends the message.
/// </summary>
public class DialogBoxElementBase : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    protected Text messageTF;
    [SerializeField]
    protected Text tapToContinueTF;
    [SerializeField]
    protected float charactersPerSecond = 40f;

    public event Action OnScreenClick = () => { };

    protected DialogBoxContentConfig Config;

    private string fullText = string.Empty;
    private float shownCharacters;

    public bool IsFinished
    {
        get { return shownCharacters >= fullText.Length; }
    }

    public void Setup(DialogBoxContentConfig config)
    {
        Config = config;
        fullText = config.Message ?? string.Empty;
        shownCharacters = 0f;
        UpdateText();

        if (tapToContinueTF != null)
        {
            tapToContinueTF.text = config.ShowTapInfo ? GetTabToContinueLocalizedText() : string.Empty;
            tapToContinueTF.gameObject.SetActive(false);
        }

        OnScreenClick -= HandleTouch;
        OnScreenClick += HandleTouch;
    }

    public void SkipTextAnimation()
    {
        shownCharacters = fullText.Length;
        UpdateText();
    }

    protected virtual string GetTabToContinueLocalizedText()
    {
        return StringUtility.GetLocalizedString("tut_tapToContinue");
    }

    protected virtual void HandleTouch()
    {
        if (!IsFinished)
        {
            SkipTextAnimation();
        }
        else
        {
            OnMessageRead();
        }
    }

    /// <summary>
    /// Called when the player taps a fully shown message.
    /// </summary>
    protected virtual void OnMessageRead()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnScreenClick();
    }

    protected virtual void Update()
    {
        if (!IsFinished)
        {
            shownCharacters = Mathf.Min(fullText.Length, shownCharacters + charactersPerSecond * Time.unscaledDeltaTime);
            UpdateText();
        }
    }

    private void UpdateText()
    {
        if (messageTF != null)
        {
            messageTF.text = fullText.Substring(0, (int)shownCharacters);
        }
        if (tapToContinueTF != null && Config != null && Config.ShowTapInfo)
        {
            tapToContinueTF.gameObject.SetActive(IsFinished);
        }
    }
}
