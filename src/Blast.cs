using System.Collections.Generic;
using DragonBones;
using UnityEngine;

/// <summary>
/// The kamikaze bee's blast: hits every enemy it is sent with weaponRef, plays Blast once and
/// removes itself when that completes.
/// </summary>
public class Blast : Bullet
{
    private const string DefaultState = "Blast";

    private UnityArmatureComponent _armatureComponent;

    public void SendEnemies(List<GameObject> enemies)
    {
        foreach (GameObject item in enemies)
        {
            item.GetComponent<IEnemyCharacter>().HitEnemy(weaponRef);
        }
        if (audioClip != null)
        {
            SFXManager.Instance.PlaySound(audioClip);
        }
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        _armatureComponent.armature.animation.Play(DefaultState, 1);
    }

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        if (eventObject.animationState.name.Equals(DefaultState))
        {
            DestroyGameObject();
        }
    }
}
