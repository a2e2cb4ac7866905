/*
 * Damage-over-time component placed on an enemy: it hits that enemy with the given weapon a
 * configured number of times, evenly spaced over a total time, then destroys itself. Initialize
 * reads steps and total_time from the weapon's slow_damage data, subscribes to the static pause
 * and unpause events and starts DecreaseHealth. The pause handlers stop and restart that
 * coroutine, and OnDestroy unsubscribes.
 */
using DragonBones;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FireArms : MonoBehaviour
{
    private int totalSteps;

    private float interval;

    private int currentStep;

    private IEnemyCharacter enemy;

    private Weapon weapon;

    private UnityArmatureComponent _armatureComponent;
    private DragonBones.Animation animator;

    public void Initialize(Weapon weapon, IEnemyCharacter enemy)
    {
        this.weapon = weapon;
        this.enemy = enemy;

        int totalTime = 3;
        Dictionary<string, object> extraData = weapon.ExtraData;
        if (extraData != null && extraData.ContainsKey("slow_damage") && extraData["slow_damage"] != null)
        {
            Dictionary<string, object> slow_damage = (Dictionary<string, object>)extraData["slow_damage"];
            if (slow_damage.ContainsKey("steps"))
            {
                totalSteps = Convert.ToInt32(slow_damage["steps"]);
            }
            if (slow_damage.ContainsKey("total_time"))
            {
                totalTime = Convert.ToInt32(slow_damage["total_time"]);
            }
        }

        _armatureComponent = GetComponent<UnityArmatureComponent>();
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
        }
        this.currentStep = 0;
        HudUI.GAME_PAUSED += new HudUIEvent(OnGamePausedHandler);
        PauseUI.GAME_UN_PAUSED += new PauseUIEvent(OnGameUnPausedHandler);
        // For example, total_time 3 and steps 6 give a hit every 0.5 seconds. With no steps entry
        // totalSteps is 0, the float division yields infinity, and the coroutine skips its loop
        // and destroys the object at once.
        interval = (float)totalTime / totalSteps;
        print("totalTime " + totalTime + ", totalSteps: " + totalSteps + ", interval: " + interval+", damage: "+weapon.Damage+", current level: "+weapon.CurrentLevel);
        base.StartCoroutine("DecreaseHealth");
    }

    private void OnGamePausedHandler()
    {
        base.StopCoroutine("DecreaseHealth");
        if (animator != null)
        {
            animator.timeScale = 0f;
        }
    }

    private void OnGameUnPausedHandler()
    {
        if (animator != null)
        {
            animator.timeScale = 1f;
        }
        // currentStep survives the restart, so only the remaining hits are dealt, though the
        // interrupted wait starts over.
        base.StartCoroutine("DecreaseHealth");
    }

    private IEnumerator DecreaseHealth()
    {
        while (currentStep < totalSteps)
        {
            yield return new WaitForSeconds(interval);
            enemy.HitEnemy(weapon);
            currentStep++;
        }
        KillMe();
    }

    private void KillMe()
    {
        Destroy(this.gameObject);
    }

    public override string ToString()
    {
        return "FireArms";
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        // The events are static, so removing the handlers stops them calling into a destroyed
        // object; removal with a new delegate works because delegates compare by target and
        // method.
        HudUI.GAME_PAUSED -= new HudUIEvent(OnGamePausedHandler);
        PauseUI.GAME_UN_PAUSED -= new PauseUIEvent(OnGameUnPausedHandler);
    }
}
