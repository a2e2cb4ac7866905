using UnityEngine;
using DragonBones;

public delegate void StoryEvent();

/// <summary>
/// One chapter of the intro. When it becomes active it plays its armature animation once (or, with
/// no armature, waits `duration` seconds) and then raises CHAPTER_END.
/// </summary>
public class Story : MonoBehaviour
{
    public static event StoryEvent CHAPTER_END;

    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private string animationName = "animation";

    [SerializeField]
    private float duration = 1f;

    private void Awake()
    {
        if (_armatureComponent == null)
        {
            _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
        }

        if (_armatureComponent != null)
        {
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }

    // A chapter left active in the scene plays too, so a single story (which StoryManager never
    // activates) still ends.
    private void OnEnable()
    {
        if (_armatureComponent != null)
        {
            _armatureComponent.armature.animation.Play(animationName, 1);
        }
        else
        {
            Invoke("EndChapter", duration);
        }
    }

    private void OnDisable()
    {
        CancelInvoke("EndChapter");
    }

    public void Activate(bool active)
    {
        gameObject.SetActive(active);
    }

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        if (eventObject.animationState.name == animationName)
        {
            EndChapter();
        }
    }

    private void EndChapter()
    {
        if (CHAPTER_END != null)
        {
            CHAPTER_END();
        }
    }

    private void OnDestroy()
    {
        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
