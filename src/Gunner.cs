using DragonBones;
using UnityEngine;

/// <summary>
/// An enemy that shoots from where it stands: every interval (give or take) it plays its attack,
/// hits its target at the end of it, then walks on or back (WalkRandom) until the next shot.
/// </summary>
public class Gunner : EnemyCharacter
{
    protected float origionalSpeed, backSpeed;

    public override void Create(int DeadWeaponGiveAwayName = 0, int DeadWeaponGivAwayCount = 0,
        double moreHealth = 0, string version = "", bool positionOverride = false)
    {
        base.Create(DeadWeaponGiveAwayName, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);
        origionalSpeed = speed;
        backSpeed = -speed;
        Invoke("Attack", interval);
    }

    /// <summary>
    /// Walks back from stopAt, else on towards it, and schedules the next attack.
    /// </summary>
    protected virtual void WalkRandom()
    {
        canMove = true;
        animator.Play(walkState);
        speed = transform.position.x <= stopAt ? backSpeed : origionalSpeed;
        Invoke("Attack", interval + Random.Range(-0.5f, 1.5f));
    }

    protected override void AnimationEventHandler(string type, EventObject eventObject)
    {
        if (type == EventObject.LOOP_COMPLETE && eventObject.animationState.name == attackState)
        {
            if (!once)
            {
                publishEvent(this);
                WalkRandom();
            }
            return;
        }
        base.AnimationEventHandler(type, eventObject);
    }
}
