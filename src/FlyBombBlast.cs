/*
 * Blast effect that plays its Blast clip and sound as soon as it starts and destroys its
 * GameObject when that clip completes a loop.
 */
using DG.Tweening;
using DragonBones;
using System;
using UnityEngine;

public class FlyBombBlast : MonoBehaviour {
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private const string DefaultState = "Blast";

    [SerializeField]
    private AudioClip audioClip;

    // Use this for initialization
    void Start () {
        // Start runs Initialize automatically, so spawning the prefab is enough to play the blast.
        Initialize();
    }
	
    public void Initialize()
    {
        _armatureComponent = GetComponent<UnityArmatureComponent>();

        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            if (animator != null)
            {
                animator.Play(DefaultState);
            }
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

            // The sound plays only when an armature component is present.
            if (audioClip != null)
            {
                SFXManager.Instance.PlaySound(audioClip);
            }
        }
    }

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name.Equals(DefaultState))
                {
                    // Only the Blast clip's completion destroys the object; other clips leave it
                    // alive.
                    Destroy(this.gameObject);
                }
                break;
        }
    }

    public override string ToString()
    {
        return "FlyBombCharacter";
    }
}
