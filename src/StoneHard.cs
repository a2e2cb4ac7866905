/*
 * Runs a Gunner variant that only wanders. Attack is overridden to call WalkRandom, which sets a
 * direction and schedules Attack again, so the loop never fires.
 */
using UnityEngine;
using DragonBones;
using System;

public class StoneHard : Gunner
{

  public override void Create(int DeadWeaponGiveAwayName = 0, int DeadWeaponGivAwayCount = 0,
      double moreHealth = 0, string version = "", bool positionOverride = false)
  {
    base.Create(DeadWeaponGiveAwayName, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);
    origionalSpeed = speed;
    backSpeed = -speed;
  }

  protected override void WalkRandom()
  {

    canMove = true;
    // The walk state cross-fades in over 0.5 s. Here the right edge is x = 4, and reversing inside
    // the band has a one in five chance.
    animator.FadeIn(walkState, 0.5f, -1, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
    var rnd = UnityEngine.Random.Range(-0.5f, 1.5f);
    var timeInterval = interval + rnd;
    if (transform.position.x < stopAt)
    {
      speed = backSpeed;
      Invoke("Attack", timeInterval);
    }
    else if (transform.position.x > 4f)
    {
      speed = origionalSpeed;
      Invoke("Attack", timeInterval);
    }
    else
    {
      var goingBackChance = UnityEngine.Random.Range(0, 5);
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
    WalkRandom();
  }
}
