/*
 * Slides a horizontal strip of menu screens by moving this object's local x position in 1000-unit
 * steps, driven by footer buttons or by swipes. Navigation indices run from -2 to 2 and map to the
 * screen and footer arrays by adding 2. OnNavigationButtonPressed records the old and new index,
 * starts an eased tween that Update advances, and fades canvas groups so only the target and
 * previous screens are visible. When the tween ends, Update reinitialises the target screen unless
 * it was already current. Setup builds the canvas group list that dragging and navigation read,
 * and Escape opens a quit confirmation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuScreenScrollManager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	/// <summary>
	/// Spacing between neighbouring screens: nav index 1 puts the strip at x = -1000, and index -2
	/// at x = 2000.
	/// </summary>
	private const float screenAnchorDistance	= 1000f;

	/// <summary>
	/// Nav index the strip is at or animating toward; newScreenIndex and oldScreenIndex hold the
	/// latest target and the one before it.
	/// </summary>
	private int currentScreenIndex;
	private int newScreenIndex;
	private int oldScreenIndex;

	private bool bAnimating;

	[SerializeField] private ScreenHandlerBase[] screens;
	[SerializeField] private FooterButtonHandler[] footerButtons;

	[SerializeField] private AnimationCurve screenAnimCurve;
	[SerializeField] private float animTime				= 0.5f;

	/// <summary>
	/// Tween progress from 0 to 1; Update advances it and resets it to 0 when the slide ends.
	/// </summary>
	private float LerpVal;
	private Vector3 startPos;
	private Vector3 endPos;

	private float dragStartX;
	private float dragEndX;

	/// <summary>
	/// This is 5% of the screen width, read again at the start of each drag. Example: 54 px at
	/// 1080 wide.
	/// </summary>
	private float distanceUntilDraggingStarts; 

	private float dragDistance;
	private bool activateDragging;

	private bool bBlockScreenInitialise;

	[SerializeField] private AudioSource swipeSound;
	
	private bool AllowDrag                   = true;

	List<CanvasGroup> ScreenViewCanvasGroups;

	[SerializeField] private LocalisationEntry closeGameHeader;
	[SerializeField] private LocalisationEntry closeGameBody;

	public void Setup()
	{
		ScreenViewCanvasGroups = new List<CanvasGroup>();

		for(int i = 0; i < screens.Length; i++)
		{
			CanvasGroup newGroup = screens[i].GetComponent<CanvasGroup>();
			ScreenViewCanvasGroups.Add(newGroup);		
		}

		InitialiseFooterButton();

		newScreenIndex	= 0;
		oldScreenIndex	= 0;

		// Nav index 0 maps to canvas group 2, so only the centre screen starts visible.
		SetActiveCanvasGroup(2, 2);
	}
	
	public void InitialiseFooterButton()
	{
		//Logic for setting/deselecting the co-responding active button
		for (int i = 0; i < footerButtons.Length; ++i)
		{
			// Footer button i matches nav index i - 2; for example, current index 0 highlights
			// button 2.
			footerButtons[i].SetAnimator(i == (currentScreenIndex + 2));
		}
	}

	public void OnNavigationButtonPressed(int index, bool bForce = false)
	{
		// Runs before newScreenIndex changes, so the second argument is still the previous target,
		// and both screens stay opaque during the slide.
		SetActiveCanvasGroup(GetCanvasGroupIndexForNavIndex(index), GetCanvasGroupIndexForNavIndex(newScreenIndex));

		oldScreenIndex = newScreenIndex;
		newScreenIndex = index;
		
		TransitionToNewScreen(bForce);
		InitialiseFooterButton();

		UIManager.instance.ScreenClickedAnalytics(index.ToString());
		UIManager.instance.currentActiveScreen = index;
	}

	private int GetCanvasGroupIndexForNavIndex(int index)
	{
		return index + 2;
	}

	private void SetCanvasGroupVisibility(int index, float visAmount)
	{
		ScreenViewCanvasGroups[index].alpha = visAmount;
	}

	private void SetActiveCanvasGroup(int index, int oldIndex)
	{
		if(ScreenViewCanvasGroups != null)
		{
			for(int i = 0; i < ScreenViewCanvasGroups.Count; i++)
			{
		        if(i == index || i == oldIndex)
		        {
					ScreenViewCanvasGroups[i].alpha = 1f;
		        }
		        else
		        {
					ScreenViewCanvasGroups[i].alpha = 0f;
		        }
			}
		}
	}

	private void TransitionToNewScreen(bool bForce = false)
	{
		// Example: newScreenIndex -1 gives distance -1000 and an endPos x of 1000.
		float distance = newScreenIndex * screenAnchorDistance;

		startPos	= gameObject.transform.localPosition;
		endPos		= new Vector3(-distance, 0, 0);

		//bBlockScreenInitialise prevents reinitialising the screen we are already on
		bBlockScreenInitialise = (bForce == true) ? false : currentScreenIndex == newScreenIndex;

		currentScreenIndex	= newScreenIndex;

		bAnimating = true;

		if(swipeSound != null)
			swipeSound.Play();
	}

	#region IDrag Handlers
	public void OnBeginDrag(PointerEventData eventData)
	{
		if(!AllowDrag)
		{
			return;
		}

		if (eventData.button == PointerEventData.InputButton.Left)
		{
			dragStartX = eventData.pointerCurrentRaycast.screenPosition.x;
			distanceUntilDraggingStarts = (Screen.width / 20);
			dragDistance = 0f;
			activateDragging = false;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(!AllowDrag)
		{
			return;
		}

		dragEndX = eventData.pointerCurrentRaycast.screenPosition.x;

		// A drag shorter than 30% of the screen width snaps back to the current screen, e.g. under
		// 324 px at 1080 wide. A longer one moves one screen, held within -2 and 2.
		if(Mathf.Abs(dragStartX - dragEndX) < Screen.width * 0.3f)
		{
			OnNavigationButtonPressed(currentScreenIndex);
		}
		else if(dragEndX < dragStartX)
		{
			if(currentScreenIndex == 2)
			{
				OnNavigationButtonPressed(currentScreenIndex);
			}
			else
			{
				OnNavigationButtonPressed(currentScreenIndex + 1);
			}
		}
		else if(dragEndX > dragStartX)
		{
			if(currentScreenIndex == -2)
			{
				OnNavigationButtonPressed(currentScreenIndex);
			}
			else
			{
				OnNavigationButtonPressed(currentScreenIndex - 1);
			}
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(!AllowDrag)
		{
			return;
		}

		if (eventData.button == PointerEventData.InputButton.Left)
		{
			// The strip only follows the pointer once the accumulated movement passes the
			// threshold set in OnBeginDrag; movement before that point is not applied.
			dragDistance += eventData.delta.x;

			if (!activateDragging)
			{
				if (Mathf.Abs(dragDistance) > distanceUntilDraggingStarts)
				{
					activateDragging = true;
				}
			}
			else
			{
				gameObject.transform.localPosition += new Vector3(eventData.delta.x, 0, 0);

				// The screen revealed is the one opposite the drag direction: dragging right
				// (positive) from nav 0 gives group 2 - 1 = 1, which is nav -1.
				int screenRefIndex = GetCanvasGroupIndexForNavIndex(currentScreenIndex) - (int)Mathf.Sign(dragDistance);
				float dragDistSin = Mathf.Abs(dragDistance);
				
				if(screenRefIndex >= 0 && screenRefIndex < ScreenViewCanvasGroups.Count)
				{
					// The neighbour's alpha comes from FloatExtensions.Remap over an input range
					// of 0 to 100 and an output range of 0 to 1.
					float dragNavAmount = FloatExtensions.Remap(dragDistSin, 0, 100, 0, 1);
					SetCanvasGroupVisibility(screenRefIndex, dragNavAmount);
				}
			}
		}
	}
	#endregion

	private void Update()
	{
		if(bAnimating)
        {
            // With animTime 0.5 the slide takes half a second, and screenAnimCurve shapes the
            // easing.
            LerpVal += Time.deltaTime / animTime;
            LerpVal = Mathf.Clamp01(LerpVal);

            float animationLerp = screenAnimCurve.Evaluate(LerpVal);
            
            gameObject.transform.localPosition = Vector3.Lerp(startPos, endPos, animationLerp);

            if (LerpVal >= 1.0f)
            {
				// Snaps exactly to endPos so the tween leaves no residual offset.
				gameObject.transform.localPosition = endPos;

				//reset Screen on new element
				if(bBlockScreenInitialise == false)
				{
					UIManager.instance.ReinitialiseScreen(currentScreenIndex);
				}
				
				LerpVal		= 0f;
                bAnimating	= false;

				// Hides the previous screen's group once the slide ends, unless the target is that
				// same index.
				if(newScreenIndex != oldScreenIndex)
					SetCanvasGroupVisibility(GetCanvasGroupIndexForNavIndex(oldScreenIndex), 0);
            }
        }


        // Checked every frame, even while a slide is animating.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowCloseConfirmationPopup();
        }
	}

    private void ShowCloseConfirmationPopup()
    {
        var _data = new PopupData();
        _data.headerText = closeGameHeader.localisedString;
        _data.bodyText = closeGameBody.localisedString;
        _data.bCancel = true;

        _data.callback = ClosePopupCallback;

        UIManager.instance.ShowPopup(_data);
    }

    /// <summary>
    /// Only a confirmed popup quits the application.
    /// </summary>
    private void ClosePopupCallback(bool bConfirm)
    {
        if(bConfirm)
        {
            Application.Quit();
        }
    }

	/// <summary>
	/// When false, all three drag handlers return immediately.
	/// </summary>
	public void SetAllowDragging(bool newState)
	{
		AllowDrag = newState;
	}
}
