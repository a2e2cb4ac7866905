/*
 * Penguin weapon that appears, raises the static PenguinFreezed event, then slides right until it
 * passes x 9 and is removed. Initialize plays the appear clip with a feet child animation and a
 * delayed shake. AnimationEventHandler moves from the appear clip to the rotation start, raising
 * PenguinFreezed(true), and from there to the walking loop, which lets FixedUpdate move it.
 * OnDestroy raises PenguinFreezed(false) once no Penguin is found.
 */
using DG.Tweening;
using DragonBones;
using System;
using UnityEngine;

public class Penguin : Bullet
{
    public static event PenguinEvent PenguinFreezed;

    public ArmatureComponentRemoveScript feetObject;

    private UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private const string DefaultState = "Penguin_Appear";
    [SerializeField]
    private const string LandState = "Penguin_RotationStart";
    [SerializeField]
    private const string WalkState = "Penguin_RotateLoop";

    private bool walk;

    public AudioClip soundSlowMotionStop;

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);
        // finalX is the x position past which FixedUpdate removes the penguin.
        finalX = 9f; 
        _armatureComponent = GetComponent<UnityArmatureComponent>();

        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            if (animator != null)
            {
                animator.Play(DefaultState);
                PlayFeetAnimation();
                walk = false;
            }
            Camera.main.DOShakePosition(0.15f, 1, 50, 500).SetDelay(0.35f);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            _armatureComponent.AddEventListener(EventObject.START, AnimationEventHandler);
        }
        coll.enabled = false;
        if(audioClip != null)
        {
            SFXManager.Instance.PlaySound(audioClip);
        }
    }

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name.Equals(DefaultState))
                {
                    animator.Play(LandState);
                    if (PenguinFreezed != null)
                    {
                        // Raised each time a penguin lands, so listeners may get several true
                        // signals when penguins overlap.
                        PenguinFreezed(true);
                    }
                }
                else if (eventObject.animationState.name.Equals(LandState))
                {
                    walk = true;
                    animator.Play(WalkState);
                }
                break;
        }
    }

    private void PlayFeetAnimation()
    {
        if (feetObject != null)
        {
            Vector2 feetPosition = this.transform.position;

            ArmatureComponentRemoveScript feet = Instantiate(feetObject, feetPosition, Quaternion.identity);
            if (feet != null)
            {
                // Parenting makes the feet follow the penguin and be destroyed with it; they play
                // the same appear state.
                feet.transform.SetParent(this.transform);
                feet.Initialize(DefaultState);
            }
        }
    }

    protected override void OnCollisionEnter2D(Collision2D other)
    {
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
    }

    protected override void OnGamePausedHandler()
    {
        base.OnGamePausedHandler();
        if (animator != null)
        {
            animator.timeScale = 0f;
        }
    }

    protected override void OnGameUnPausedHandler()
    {
        base.OnGameUnPausedHandler();
        if (animator != null)
        {
            animator.timeScale = 1f;
        }
    }

    protected override void FixedUpdate()
    {
        // While paused the penguin holds its position; walk stays false until the rotation start
        // clip completes.
        if(paused)
        {
            return;
        }
        if (walk)
        {
            Vector3 position = transform.position;
            // The weapon's Damage serves as speed in units per second; in FixedUpdate
            // Time.deltaTime returns the fixed step, so Damage 4 at a 0.02 step moves 0.08 units
            // per call.
            position += new Vector3((float)weaponRef.Damage, 0f, 0f) * Time.deltaTime;
            transform.position = position;
            if (position.x > finalX)
            {
                DestroyGameObject();
            }
        }
    }

    public override string ToString()
    {
        return "Penguin";
    }

    protected override void OnDestroy()
    {
        UnityEngine.Object[] penguins = FindObjectsOfType(typeof(Penguin));

        // The stop sound and PenguinFreezed(false) fire only when the search returns no Penguin at
        // all, so a removal does not end the freeze while others are still found.
        if (penguins != null && penguins.Length < 1)
        {
            if (soundSlowMotionStop != null)
            {
                SFXManager.Instance.PlaySound(soundSlowMotionStop);
            }
            if (PenguinFreezed != null)
            {
                PenguinFreezed(false);
            }
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Listeners receive true when a penguin lands and false when the search in OnDestroy finds no
    /// penguins.
    /// </summary>
    public delegate void PenguinEvent(bool freez);

}
