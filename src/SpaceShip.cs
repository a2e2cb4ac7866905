/*
 * Runs a flying enemy that alternates between wandering and firing a missile. Create schedules the
 * first Attack after 5.5 to 8 seconds. Each attack animation's loop completion calls WalkRandom,
 * which picks a direction and schedules the next Attack, so the two form a repeating cycle. The
 * missile drops to a fixed height, then flies to the nearest NPC or near the main character, and
 * its arrival reports the hit. Remove starts a blast, fall and death animation chain that ends in
 * RemoveGameObject.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;
using UnityEngine;

public class SpaceShip : EnemyCharacter
{
    protected float backSpeed, origionalSpeed;
    [SerializeField]
    string blastState = "Blast", fallingState = "Fall";

    [SerializeField]
    protected GameObject Bullet;

    [SerializeField]
    private ArmatureComponentRemoveScript blastAnim;

    protected DragonBones.Animation animatorMisile;
    protected UnityArmatureComponent _armatureComponentMisile;

    private Tweener _tweener;
    [SerializeField]
    private AudioClip missileSound;

    public override void Create(int DeadWeaponGiveAwayName = 0, int DeadWeaponGivAwayCount = 0,
        double moreHealth = 0, string version = "", bool positionOverride = false)
    {
        base.Create(DeadWeaponGiveAwayName, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);

        if (blastAnim != null)
        {
            blastAnim.gameObject.SetActive(false);
        }
        origionalSpeed = speed;
        // backSpeed is the negated speed, so switching between the two reverses horizontal
        // movement at the same magnitude.
        backSpeed = -speed;
        Invoke("Attack", Random.Range(5.5f, 8.0f));


        if (walkSound != null)
        {
            // The string form lets OnDestroy stop the loop by name.
            StartCoroutine("PlaySound", walkSound);
        }

        _tweener = null;
    }

    void WalkRandom()
    {
        canMove = true;
        animator.Play(walkState);
        // The wait is interval plus a random offset from -0.5 up to 1.5 s; for example, an
        // interval of 3 gives 2.5 to 4.5 s.
        var rnd = Random.Range(-0.5f, 1.5f);
        var timeInterval = interval + rnd;
        // Beyond either edge the direction is forced. Between stopAt and x = 3, Random.Range(0, 5)
        // yields 0 to 4, so reversing has a one in five chance.
        if (transform.position.x < stopAt)
        {
            speed = backSpeed;
            Invoke("Attack", timeInterval);
        }
        else if (transform.position.x > 3f)
        {
            speed = origionalSpeed;
            Invoke("Attack", timeInterval);
        }
        else
        {
            var goingBackChance = Random.Range(0, 5);
            if (goingBackChance == 0)
            {
                speed = backSpeed;
                Invoke("Attack", timeInterval);
            }
            else
            {
                speed = origionalSpeed;
                Invoke("Attack", timeInterval);
            }
        }
    }

    protected override void Attack()
    {
        // While paused no missile fires, and walking reschedules the next attempt.
        if (paused)
        {
            WalkRandom();
            return;
        }
        canMove = false;
        if (animator != null)
        {
            if (attackSound != null)
            {
                SFXManager.Instance.PlaySound(attackSound);
            }
            animator.Play(attackState, 1);
            // The default target is one unit right of and above the main character's position.
            var cord = mainCharPos;
            cord.y += 1;
            cord.x += 1;

            var closest = GetClosestObject();
            if (closest != null)
            {
                if (npcColliders == null)
                {
                    npcColliders = new List<INPCCharacter>();
                }
                // The chosen NPC is recorded, and the hit is routed to NPCs rather than the main
                // character through the flag that publishEvent reads.
                npcColliders.Add(closest.GetComponent<INPCCharacter>());
                collidingWithMainChar = false;
                cord = closest.transform.position;
            }
            else
                collidingWithMainChar = true;

            var obj = Instantiate(Bullet, transform.position, Quaternion.identity);
            _armatureComponentMisile = obj.GetComponentInChildren<UnityArmatureComponent>();
            animatorMisile = _armatureComponentMisile.armature.animation;
            // Missile loop completions are routed to this class's handler as well, which turns
            // Fire into Fly.
            if (!_armatureComponentMisile.HasEventListener(EventObject.LOOP_COMPLETE))
            {
                _armatureComponentMisile.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            }
            obj.name = "EnemyBullet";
            animatorMisile.Play("Fall", 1);
            // The first stage drops the missile straight down to y = -0.7 over 0.25 s.
            Vector3 falltopos = new Vector3(transform.position.x, -0.7f, transform.position.z);
            _tweener = obj.transform.DOMove(falltopos, 0.25f).SetEase(Ease.InSine).OnComplete(() =>
            {
                if (obj != null)
                {
                    animatorMisile.Play("Fire", 1);

                    var distance = Vector2.Distance(obj.transform.position, cord);
                    // Speed is fixed at 10 units per second; for example, a target 5 units away
                    // takes 0.5 s.
                    var duration = distance / 10;
                    if (missileSound != null)
                    {
                        SFXManager.Instance.PlaySound(missileSound);
                    }
                    _tweener = obj.transform.DOMove(cord, duration).SetEase(Ease.InSine).OnComplete(() =>
                    {
                        SFXManager.Instance.StopSound(missileSound);
                        publishEvent(this);
                        Destroy(obj.gameObject);
                        _tweener = null;
                    }).OnUpdate(() =>
                    {
                        if (_tweener != null)
                        {
                            // Each frame the tween and the missile animation follow the freeze
                            // flag; for example, a freezDivider of 2 halves their speed. Both
                            // return to normal speed when the freeze ends.
                            _tweener.timeScale = (freez) ? 1f / freezDivider : 1f;
                        }

                        if (animatorMisile != null)
                        {
                            animatorMisile.timeScale = freez ? 1f / freezDivider : 1f;
                        }
                    });
                }
            });
        }
    }

    protected override void publishEvent(IEnemyCharacter enemy)
    {
        if (collidingWithMainChar)
        {
            DispatchToMain(enemy);
        }
        else
        {
            DispatchToNPC(enemy);
        }
    }


    protected override void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                // Fire and the ship states are checked separately because the missile and ship
                // armatures share this handler.
                if (eventObject.animationState.name == "Fire" && animatorMisile != null)
                {
                    animatorMisile.Play("Fly", -1);
                }
                if (eventObject.animationState.name == attackState)
                {
                    WalkRandom();
                }
                else if (eventObject.animationState.name == blastState)
                {
                    animator.Play(fallingState, 1);
                    // After Blast the wreck falls to y = -1.5 in 0.25 s, then plays its death
                    // state, whose loop completion removes the object.
                    transform.DOMoveY(-1.5f, 0.25f).SetEase(Ease.InSine).OnComplete(() =>
                    {
                        animator.Play(deathState, 1);
                    });
                }
                else if (eventObject.animationState.name == deathState)
                {
                    RemoveGameObject();
                }
                break;
        }
    }

    private GameObject GetClosestObject()
    {
        var groundObjects = GameObject.FindGameObjectsWithTag("NPC");
        GameObject closest = null;
        foreach (var item in groundObjects)
        {
            // The first NPC seeds the search, and using <= means a later NPC at equal distance
            // replaces an earlier one. The method returns null when no object carries the NPC tag.
            if (!closest)
            {
                closest = item;
            }

            if (Vector3.Distance(transform.position, item.transform.position) <= Vector3.Distance(transform.position, closest.transform.position))
            {
                closest = item;
            }
        }

        return closest;
    }




    protected override void Remove()
    {
        // The once flag turns repeated calls into no-ops after the first.
        if (!once)
        {
            // Cancelling the pending Attack stops the attack cycle during the death sequence.
            CancelInvoke("Attack");
            charCollider.enabled = false;
            DispatchKilledEvent();
            once = true;
            canMove = false;

            transform.Find("Base").gameObject.SetActive(false);

            if (animator != null && !string.IsNullOrEmpty(blastState))
            {
                if (deathSound != null)
                {
                    SFXManager.Instance.PlaySound(deathSound);
                }

                if (blastAnim != null)
                {
                    blastAnim.gameObject.SetActive(true);
                    blastAnim.Initialize("Blast2", null);
                    // Detached so the blast keeps its world position and is not destroyed together
                    // with the ship.
                    blastAnim.transform.parent = null;
                }
                // Without this listener the Blast completion would never start the fall and death
                // chain.
                if (!_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
                {
                    _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
                }

                animator.Play(blastState, 1);
            }
            else
            {
                // With no animator or blast state, the object is removed at once and the chain is
                // skipped.
                RemoveGameObject();
            }
        }
    }

    IEnumerator PlaySound(AudioClip clip)
    {
        // The clip replays back to back, waiting its full length each time, until the coroutine is
        // stopped.
        while (clip != null)
        {
            SFXManager.Instance.PlaySound(clip);

            yield return new WaitForSeconds(clip.length);
        }
    }

    protected override void FlyUpdate()
    {
        base.FlyUpdate();
    }

    protected override void OnDestroy()
    {
        if (walkSound != null)
        {
            StopCoroutine("PlaySound");
        }

        _tweener = null;
        base.OnDestroy();
    }
}
