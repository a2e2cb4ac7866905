/*
 * Elephant weapon that plays an appear clip, damages enemies around it once when a delayed camera
 * shake finishes, then plays a disappear clip and destroys itself. Initialize starts the appear
 * clip and the shake and registers AnimationEventHandler. That handler turns the end of the appear
 * clip into the disappear clip with its sound, and the end of the disappear clip into destruction.
 */
using DG.Tweening;
using DragonBones;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Elephant : Bullet
{
    private UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private const string DefaultState = "Appear";
    [SerializeField]
    private const string Disappear = "Disappear";

    [SerializeField]
    private AudioClip flyAwayAudio;

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);
        finalX = 9f;
        _armatureComponent = GetComponent<UnityArmatureComponent>();

        // Without an armature component none of this is set up, so no damage is dealt and nothing
        // here destroys the object.
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            if (animator != null)
            {
                animator.Play(DefaultState);
            }
            // The damage lands about 0.5 seconds after Initialize: 0.35 seconds of delay plus the
            // 0.15-second shake.
            UnityEngine.Camera.main.DOShakePosition(0.15f, 1, 50, 500).SetDelay(0.35f).OnComplete(() =>
            {
                this.ExplosionDamage(this.transform.position, 10);
            });
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            _armatureComponent.AddEventListener(EventObject.START, AnimationEventHandler);
        }
        // With the collider off, damage comes only from ExplosionDamage.
        coll.enabled = false;
        if (audioClip != null)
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
                    // Disappear plays once, so its single loop completion triggers the Destroy
                    // branch below.
                    animator.Play(Disappear, 1);
                    if (flyAwayAudio != null)
                    {
                        SFXManager.Instance.PlaySound(flyAwayAudio);
                    }
                }
                else if (eventObject.animationState.name.Equals(Disappear))
                {
                    Destroy(gameObject);
                }
                break;
        }
    }

    private void ExplosionDamage(Vector2 center, float radius)
    {
        Collider2D[] otherColliders = Physics2D.OverlapCircleAll (this.transform.position, radius);
        List<GameObject> enemies = new List<GameObject>();
        if (otherColliders != null && otherColliders.Length > 0)
        {
            foreach (Collider2D item in otherColliders)
            {
                EnemyCharacter enemy = item.GetComponent<EnemyCharacter>();
                // Only EnemyCharacter components are matched here, and those with Id 12 are
                // skipped; each other match is enabled for hits and hit once with the weapon.
                if (enemy != null && enemy.Id != 12)
                {
                    enemies.Add(item.gameObject);
                    enemy.EnableForHit();
                    enemy.HitEnemy(this.weaponRef);
                }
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
            // Freezing the clips also holds off the loop-complete events that drive disappearing
            // and destruction.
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
    }

    public override string ToString()
    {
        return "Elephant";
    }
}
