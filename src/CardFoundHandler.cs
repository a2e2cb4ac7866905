/*
 * Shows a one-shot card-found animation over the game and reports pause state through the static
 * GAME_PAUSED event while it plays. Awake keeps one instance alive across scene loads. Initialize
 * wires the armature's animation and loop-complete listener, then hides the object. ShowAnimation
 * shows the object, plays the named clip once, plays a sound and raises GAME_PAUSED(true). When
 * that clip's loop completes, Hide raises GAME_PAUSED(false) and deactivates the object.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;

public delegate void CardFoundEvent(bool paused);

public class CardFoundHandler : MonoBehaviour {

    [SerializeField]
    protected DragonBones.Animation animator;
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

    public static event CardFoundEvent GAME_PAUSED;

    private bool animationRunning;

    [SerializeField]
    protected AudioClip CardFoundSound;

    private static CardFoundHandler _instance;

    protected CardFoundHandler()
    {
    }

    public static CardFoundHandler Instance
    {
        get
        {
            return _instance;
        }
    }
    void Awake()
    {
        // A second instance destroys its own GameObject, so Instance keeps pointing at the first
        // one that woke.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
    }

    public void Initialize()
    {
        if (_armatureComponent != null)
        {
            _armatureComponent.gameObject.SetActive(true);
            animator = _armatureComponent.armature.animation;
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
        // Hiding here also raises GAME_PAUSED(false) to any listener already attached.
        Hide();
    }

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                animationRunning = false;
                Hide();
                break;
        }
    }

    public void ShowAnimation(string charName, bool fromShop = false)
    {
        if (animator != null && !fromShop)
        {
            print("showing animation " + charName);
            Show();
            // KamikazeBee.ToString returns the spaced name, while the armature's clip is named
            // without the space.
            if(charName.Equals("Kamikaze Bee"))
            {
                charName = "KamikazeBee";
            }
            // Plays once, so the following loop-complete event ends the animation through
            // AnimationEventHandler.
            animator.Play(charName, 1);
            animationRunning = true;
            if (CardFoundSound != null)
            {
                SFXManager.Instance.PlaySound(CardFoundSound);
            }
            if (GAME_PAUSED != null)
            {
                GAME_PAUSED(true);
            }
        }
    }
    private void Show()
    {
        gameObject.SetActive(true);
    }
    private void Hide()
    {
        if (GAME_PAUSED != null)
        {
            GAME_PAUSED(false);
            animationRunning = false;
        }
        gameObject.SetActive(false);
    }

    public bool AnimationRunning
    {
        get
        {
            return animationRunning;
        }
    }
}
