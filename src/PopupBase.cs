/*
 * Base class for popups that slide on and off screen, with an optional DragonBones armature for
 * open, stay and close animations. Start collects child buttons and toggles when no list was
 * assigned, calls the InitializeEvents hook and hides the buttons. Show activates the object,
 * fades the background to 0.75 and either plays the open state or waits for the fade; when the
 * static state is reached, the buttons scale in and Shown runs. Hide disables and shrinks the
 * controls, then plays the close state or goes straight to HidePopup. HidePopup calls Closed right
 * away and, once the background has faded, moves the panel to x -1500 and deactivates it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using DragonBones;

using Animation = DragonBones.Animation;
using Transform = UnityEngine.Transform;


public class PopupBase : MonoBehaviour 
{
    [SerializeField]
    [Header("Common Settings")]
    protected Image background;
    /// <summary>
    /// Not serialized and not set in this class; when a subclass assigns it, Show and HidePopup
    /// punch its scale.
    /// </summary>
    protected Image backgroundImage;

	[SerializeField]
	protected RectTransform rectTrans;

    [SerializeField]
    protected Animation animator;

    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

	[SerializeField]
	protected RootUI rootUI;

	[SerializeField]
	protected List<Button> buttons;

    [SerializeField]
    protected List<Transform> extraHidingPool;

    [SerializeField]
	protected List<Toggle> toggles;

	// last selected action
  	protected string lastAction;

	// target action
	protected string targetAction;

	/// <summary>
	/// These names are compared with the state names reported by the armature's LOOP_COMPLETE
	/// events, so they must match the armature's animation names.
	/// </summary>
	public string openingState = "open";

	public string closingState = "close";

	public string stayState = "stay";

    // use this for initialization
    protected virtual void Start() 
	{
        if (_armatureComponent == null)
        {
            _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
        }

		// background and rectTrans are always taken from this GameObject, replacing any serialized
		// values.
		background = GetComponent<Image>();

		rectTrans = GetComponent<RectTransform>();

		// read buttons
		if (buttons == null)
		{
			buttons = new List<Button>();

			// Only direct children are scanned, so nested buttons or toggles are not collected.
			foreach (Transform child in transform)
			{
				var tmpButton = child.GetComponent<Button>();

				if (tmpButton != null)
				{
					buttons.Add(tmpButton);
				}
			}
		}

		// read toggles
		if (toggles == null)
		{
			toggles = new List<Toggle>();
			foreach (Transform child in transform)
			{
				var tmpToggle = child.GetComponent<Toggle>();

				if (tmpToggle != null)
				{
					toggles.Add(tmpToggle);
				}
			}
		}

		InitializeEvents ();

		// Buttons start at scale zero and non-interactive; they come back only when StaticState
		// runs after Show.
		DisplayButtons (false, 0f);

        // last action
        lastAction = string.Empty;
    }

    // update database
    protected virtual void UpdateDatabase()
    {
    }

	// initilize ui
	public void Initialize(RootUI rootUI)
	{
		// disable outside
		rectTrans.DOAnchorPosX (-1500, 0, false).OnComplete (DisableMe);

		// The zero-duration tween moves the panel to x -1500 and deactivates it on completion.
		// InitializeUI runs after rootUI is stored, so subclasses can use it there.
		this.rootUI = rootUI;

		InitializeUI();
    }
    
    // on animation event
    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        // Only LOOP_COMPLETE is handled. When the open state ends, the stay state starts if one is
        // named, and then StaticState runs. When the close state ends, the armature is hidden and
        // HidePopup is called. The end of any other state, including stay, does nothing.
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                // play status static
                if (eventObject.animationState.name == this.openingState)
                {
                    if (!string.IsNullOrEmpty (stayState))
                    {
                        PlayState(stayState);
                    }
                    
                    StaticState();
                }
                // play status close
                else if (eventObject.animationState.name == this.closingState)
                {
                    _armatureComponent.gameObject.SetActive(false);

                    // hide
                    HidePopup();                        
                }
                break;
        }
    }

    // initilize UI elements
    protected virtual void InitializeUI() 
    {        
    }

    // initilize events
    protected virtual void InitializeEvents() 
    {        
    }

    // shown event
    protected virtual void Shown() 
    {        
    }

	// show ui
	public virtual void Show(string targetAction = null)
	{
		this.targetAction = targetAction;

		// update database
		UpdateDatabase();

		if(this.extraHidingPool != null && this.extraHidingPool.Count > 0)
        {
            foreach (Transform child in this.extraHidingPool)
            {
                child.gameObject.SetActive (true);
            }
        }
        
	    gameObject.SetActive(true);

        // delay is the slide-in duration. With an armature, the panel snaps to x 0 at once and the
        // animation does the reveal; without one, it slides over 0.25 s and StaticState waits for
        // the background fade.
        float delay = 0.25f;

        if (_armatureComponent != null)
        {
            delay = 0f;

            // fade background
            background.DOFade (0.75f, 0.25f);

            _armatureComponent.gameObject.SetActive(true);
            
            animator = _armatureComponent.armature.animation;
            
            // The check keeps repeated Show calls from adding a second handler, which would run
            // StaticState or HidePopup twice.
            if (!_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
            {
                _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            }
            
	        PlayState(this.openingState);
        }
        else
        {
	        background.DOFade(0.75f, 0.25f).OnComplete(StaticState);
            
            if (this.backgroundImage != null)
            {
                this.backgroundImage.GetComponent<RectTransform>().DOPunchScale (Vector2.one, 0.25f, 10, 1);
            }
        }

        // show outside
        rectTrans.DOAnchorPosX(0, delay, false);
    }

    // status static
    protected virtual void StaticState()
    {
		DisplayButtons (true, 0.05f);

        Shown();
    }

    // play new animation state
    private void PlayState(string stateName)
    {
        // playTimes 1 plays the state once, so LOOP_COMPLETE fires when it ends and
        // AnimationEventHandler can move on. The matching hook below runs even when animator is
        // null.
        if (animator != null)
		{
			animator.Play (stateName, 1);
		}

        if (stateName.Equals(openingState))
        {
            OnOpenStateStart();
        }
        else if (stateName.Equals(stayState))
        {
            OnStayStateStart();
        }
        else if (stateName.Equals(closingState))
        {
            OnClosingStateStart();
        }
    }

    // on open state start
    protected virtual void OnOpenStateStart()
    {
    }

    // on stay state start
    protected virtual void OnStayStateStart()
    {
    }

    // on closing state start
    protected virtual void OnClosingStateStart()
    {
    }

    // hide ui
    private void HidePopup()
    {
        // Closed runs immediately, before the 0.25 s fade ends; the move off screen and the
        // deactivation follow the fade.
        background.DOFade(0f, 0.25f).OnComplete(HideBackground);

        if (this.backgroundImage != null)
        {
            this.backgroundImage.GetComponent<RectTransform>().DOPunchScale (Vector2.zero, 0.25f, 10, 1);
        }

        // on hide popup
        Closed();
    }

    private void HideBackground()
    {
        // disable outside
        rectTrans.DOAnchorPosX(-1500, 0, false).OnComplete(DisableMe);
    }

	// hide ui
	public virtual void Hide()
	{
	    // Controls are made non-interactive at once, before their 0.25 s shrink, so no further
	    // press lands during the close.
	    ActivateButtons(false);

		DisplayButtons (false);

        if (this.extraHidingPool != null && this.extraHidingPool.Count > 0)
        {
            foreach (Transform child in this.extraHidingPool)
            {
                child.gameObject.SetActive (false);
            }
        }
        
        Closing();
    }

    // close popup
    private void Closing()
    {
        // Without an armature there is no close animation to wait for, so HidePopup runs
        // immediately.
        if (_armatureComponent != null)
        {
            PlayState(this.closingState);
        }
        // play default animation
        else
        {
            // hide
            HidePopup();
        }
    }

    // closed event
    protected virtual void Closed()
    { 
    }

	// activate button
	protected virtual void ActivateButtons(bool state = false)
    {
		// activate buttons
		if (buttons != null && buttons.Count > 0) 
		{
			foreach (Button button in buttons) 
			{
                button.enabled = state;
				button.interactable = state;
			}
		}

		// activate toggle buttons
		if (toggles != null && toggles.Count > 0) 
		{
			foreach (Toggle toggle in toggles) 
			{
                toggle.interactable = state;
            }
		}
    }
    
    // hide buttons
    protected virtual void DisplayButtons(bool show, float time = 0.25f)
    {
		// Showing scales controls to one and turns their Animators on; hiding scales them to zero
		// and turns the Animators off. Interactivity is then set to match, so controls become
		// usable as soon as the scale-in starts.
		Vector3 scale = show ? Vector3.one : Vector3.zero;

		// hide buttons
		if (buttons != null && buttons.Count > 0) 
		{
			foreach (Button button in buttons) 
			{
                Animator anim = button.GetComponent<Animator>();
                
                if (anim != null)
                {
                    anim.enabled = show;
                }
                
				button.GetComponent<RectTransform>().DOScale(scale, time);
			}
		}

		// hide toggles
		if (toggles != null && toggles.Count > 0) 
		{
			foreach (Toggle toggle in toggles) 
			{
				toggle.GetComponent<RectTransform>().DOScale(scale, time);
			}
		}

        // activate button
        ActivateButtons (show);
    }

    // remove events
    protected virtual void RemoveEvents() 
    {
        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }

    protected virtual void OnDestroy()
    {
        // Subclasses extend RemoveEvents to drop their own subscriptions, and calling base keeps
        // the armature listener removal.
        RemoveEvents();
    }

    // disable gameobject
    protected virtual void DisableMe()
    {
        gameObject.SetActive(false);
    }
}
