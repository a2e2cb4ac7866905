/*
 * Drum weapon that drops to a random height, deals one blast of damage around its landing point,
 * then keeps damaging nearby enemies every half second until it removes itself. Initialize starts
 * the fall tween and reads per-level radius, burn time and tick damage from the weapon's
 * ExtraData. The tween's completion plays the landing clip, calls CheckForBlast and schedules
 * RemoveMe. After a short camera shake it spawns the smoke effect and starts StartSmoke.
 * AnimationEventHandler chains the landing clip into the emission clips, and the pause handlers
 * freeze or resume the armature.
 */
using DG.Tweening;
using DragonBones;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Drum : Bullet
{
    private UnityArmatureComponent _armatureComponent;
    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private const string DefaultState = "Falling";

    [SerializeField]
    private AudioClip dropSoundNoOne;
    [SerializeField]
    private AudioClip dropSoundOnSomeone;
    [SerializeField]
    protected float radius;
    [SerializeField]
    protected float slowBrunTime;
    [SerializeField]
    protected float slowDamagePerHalfSecond;
    [SerializeField]
    private UnityEngine.Transform effect;
    [SerializeField]
    private UnityEngine.Transform effects;

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);

        _armatureComponent = GetComponent<UnityArmatureComponent>();

        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;

            if (animator != null)
            {
                animator.Play(DefaultState);
            }
            // The fall lasts 0.25 seconds, so InitData, which runs synchronously at the end of
            // Initialize, has already set radius and slowBrunTime before this completion callback
            // reads them.
            transform.DOMoveY(UnityEngine.Random.Range(-1f, -1.5f), 0.25f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                animator.Play("Drop");
                CheckForBlast();
                // The lifetime counts from landing. With the default burn time of 2, smoke starts
                // after the 0.1-second shake and ticks at about 0.6, 1.1 and 1.6 seconds, so three
                // smoke ticks land before the drum is destroyed.
                Invoke("RemoveMe", slowBrunTime);
                UnityEngine.Camera.main.DOShakePosition(0.1f, 1, 10, 90).OnComplete(() =>
                {
                    // Skips the effect and the smoke when the drum's GameObject is inactive.
                    if (this.gameObject.activeSelf)
                    {
                        if (effect != null)
                        {
                            effects = Instantiate(effect, Vector3.zero, Quaternion.identity);
                            // The effect joins the drum's parent container instead of the drum;
                            // RemoveSprite fades it out when the drum is removed.
                            effects.SetParent(this.transform.parent, true);
                            SpriteRenderer renderer = effects.GetComponentInChildren <SpriteRenderer>();
                            if (renderer != null)
                            {
                                renderer.DOFade(1, 1f);
                            }
                        }
                        StartCoroutine("StartSmoke");
                    }
                });
            });
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            _armatureComponent.AddEventListener(EventObject.START, AnimationEventHandler);
        }
        // With the collider off, the drum reaches enemies only through the overlap checks.
        coll.enabled = false;
        if (audioClip != null)
        {
            SFXManager.Instance.PlaySound(audioClip);
        }
        InitData();
    }

    private IEnumerator StartSmoke()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            // Damage on weaponRef (this drum's own copy) is overwritten with the per-tick value
            // before every tick. The landing blast uses the weapon's Damage.
            weaponRef.Damage = slowDamagePerHalfSecond;
            CheckForOtherObjects();
        }
    }

    private void CheckForOtherObjects()
    {
        // Uses a fixed radius of 10 rather than the configured blast radius, and every enemy
        // inside it takes the tick damage on each call.
        Collider2D[] otherColliders = Physics2D.OverlapCircleAll(this.transform.position, 10);
        List<GameObject> enemies = new List<GameObject>();
        if (otherColliders != null && otherColliders.Length > 0)
        {
            foreach (Collider2D item in otherColliders)
            {
                IEnemyCharacter enemy = item.GetComponent<IEnemyCharacter>();
                if (enemy != null)
                {
                    enemies.Add(item.gameObject);
                    enemy.EnableForHit();
                    enemy.HitEnemy(this.weaponRef);
                }
            }
        }
    }

    private void CheckForBlast()
    {
        // Each IEnemyCharacter within the configured radius is enabled for hits and then hit once.
        Collider2D[] otherColliders = Physics2D.OverlapCircleAll(this.transform.position, radius);
        List<GameObject> enemies = new List<GameObject>();
        if (otherColliders != null && otherColliders.Length > 0)
        {
            foreach (Collider2D item in otherColliders)
            {
                IEnemyCharacter enemy = item.GetComponent<IEnemyCharacter>();
                if (enemy != null)
                {
                    enemies.Add(item.gameObject);
                    enemy.EnableForHit();
                    enemy.HitEnemy(this.weaponRef);
                }
            }
        }
    }

    private void InitData()
    {
        // Values are keyed by the weapon's level as a string: at level 2 with {"2": 3.5} the
        // radius becomes 3.5. When the table exists but lacks that level, the serialized value
        // stays; only a missing table or missing ExtraData sets the default.
        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("radius"))
        {
            Dictionary<string, object> radi = (Dictionary<string, object>)weaponRef.ExtraData["radius"];
            if (radi.ContainsKey(weaponRef.CurrentLevel.ToString()))
            {
                radius = (float)Convert.ToDouble(radi[weaponRef.CurrentLevel.ToString()]);
            }
        }
        else
        {
            radius = 2f;
        }

        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("slow_burn"))
        {
            Dictionary<string, object> slowBurnObj = (Dictionary<string, object>)weaponRef.ExtraData["slow_burn"];
            if (slowBurnObj.ContainsKey(weaponRef.CurrentLevel.ToString()))
            {
                slowBrunTime = (float)Convert.ToDouble(slowBurnObj[weaponRef.CurrentLevel.ToString()]);
            }
        }
        else
        {
            slowBrunTime = 2f;
        }

        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("slow_damage"))
        {
            Dictionary<string, object> slow_damage = (Dictionary<string, object>)weaponRef.ExtraData["slow_damage"];
            if (slow_damage.ContainsKey(weaponRef.CurrentLevel.ToString()))
            {
                slowDamagePerHalfSecond = (float)Convert.ToDouble(slow_damage[weaponRef.CurrentLevel.ToString()]);
            }
        }
        else
        {
            slowDamagePerHalfSecond = 0.5f;
        }
    }

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                // Drop flows into Emition_Start played once, whose completion starts Emition_Loop;
                // later loop completions of Emition_Loop match neither branch.
                if (eventObject.animationState.name.Equals("Drop"))
                {
                    animator.Play("Emition_Start", 1);
                }
                else if (eventObject.animationState.name.Equals("Emition_Start"))
                {
                    animator.Play("Emition_Loop");
                }
                break;
        }
    }

    private void RemoveSprite()
    {
        if (effects != null)
        {
            CancelInvoke("RemoveSprite");
            // Effects exist only if the shake callback ran while the drum was active.
            effects.GetComponent<CallBackScript>().RemoveWithFade(0, 1.5f);
        }
    }

    private void RemoveMe()
    {
        RemoveSprite();
        CancelInvoke("RemoveMe");
        // Destroying the object also ends the StartSmoke coroutine, which otherwise loops forever.
        Destroy(this.gameObject);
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
            // A zero time scale freezes the armature's clips until the unpause handler restores 1.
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
        return "Drum";
    }
}
