/*
 * Initialize must run first: it keeps the state name, hooks LOOP_COMPLETE and plays that state one
 * time, and the handler then acts only when that same state finishes.
 */
using System;
using DragonBones;
using UnityEngine;

/// <summary>
/// One-shot armature effect: plays a state once, then calls back and destroys its object.
/// </summary>
public class ArmatureComponentRemoveScript : MonoBehaviour
{
    private UnityArmatureComponent _armatureComponent;
    private string state;
    private Action onComplete;

    public void Initialize(string state, Action onComplete = null)
    {
        this.state = state;
        this.onComplete = onComplete;
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        _armatureComponent.armature.animation.Play(state, 1);
    }

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        // Other states finishing on this armature are ignored, so only the state given to
        // Initialize runs the callback and ends the object.
        if (eventObject.animationState.name.Equals(state))
        {
            if (onComplete != null)
            {
                onComplete();
            }
            Destroy(gameObject);
        }
    }
}
