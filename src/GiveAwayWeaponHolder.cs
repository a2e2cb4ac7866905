/*
 * Runs the crate that carries a GiveAwayWeapon. Initialize parents the reward under the
 * placeholder with its sprite hidden, plays Appear and announces the weapon through Added. Loop
 * completions move Appear to Float and destroy the crate after Tap or Disappear; Disappear comes
 * from the timeout or any game end event. Reveal, called from outside, plays Tap, applies the
 * reward and shows its icon. OnDestroy undoes the subscriptions and raises Removed.
 */
using DG.Tweening;
using DragonBones;
using System;
using System.Collections;
using UnityEngine;

public delegate void GiveAwayWeaponHolderEvent(Weapon weapon);

[RequireComponent(typeof(Collider2D))]
public class GiveAwayWeaponHolder : MonoBehaviour
{
    [SerializeField]
    private GiveAwayWeapon gaw;

    private Collider2D coll;
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private DragonBones.Animation animator;

    [SerializeField]
    private UnityEngine.Transform placeHolder;

    [SerializeField]
    protected AudioClip revealSound;

    public static event GiveAwayWeaponHolderEvent Added;


    public static event GiveAwayWeaponHolderEvent Removed;

    private Tutorial tutorial;

    /// <summary>
    /// This is the number of seconds before the crate closes on its own. Initialize overwrites it,
    /// and 0 or less disables the timeout.
    /// </summary>
    private int autoCloseTime = 5;
    public void Initialize(GiveAwayWeapon gaw, int time = 0)
    {
        this.gaw = gaw;
        autoCloseTime = time;
        coll = GetComponent<Collider2D>();
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            animator.Play("Appear");
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        if (this.gaw != null)
        {
            // Passing worldPositionStays false keeps the reward's local offset, so it sits at the
            // placeholder.
            this.gaw.transform.SetParent(placeHolder, false);

            this.gaw.Enable = false;
        }

        if (autoCloseTime > 0)
        {
            // Started by name so the string-based StopCoroutine calls can cancel it.
            StartCoroutine("CloseMe");
        }

        if (Added != null)
        {
            Added(gaw != null ? gaw.WeaponInstance : null);
        }
        MainChar.GamePotion += OnMainCharacterKilledHandler;
        MainChar.GameWin += OnMainCharacterKilledHandler;
        MainChar.GameLose += OnMainCharacterKilledHandler;

        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(5);
        if (tutorial != null)
        {
            // While tutorial 5 is pending the crate cannot be tapped for one second, until
            // DisplayTutorial re-enables the collider.
            coll.enabled = false;
            Invoke("DisplayTutorial", 1f);
        }
    }

    private void DisplayTutorial()
    {
        // read again: an earlier crate may have completed the step since
        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(5);
        coll.enabled = true;
        if (tutorial != null)
        {
            // The hint sits half a unit right of and below the crate.
            Vector3 tutorialPosition = new Vector3(transform.position.x + 0.5f, transform.position.y - 0.5f, transform.position.z);
            TutorialHandler.Instance.DisplayUI(5, tutorialPosition);
        }
    }

    /// <summary>
    /// Any of the three game end events makes the crate untappable and plays Disappear, whose loop
    /// completion destroys it. Without an armature nothing happens.
    /// </summary>
    protected virtual void OnMainCharacterKilledHandler(MainChar mainChar)
    {
        if (animator != null)
        {
            coll.enabled = false;
            animator.Play("Disappear");
        }
    }

    IEnumerator CloseMe()
    {
        yield return new WaitForSeconds(autoCloseTime);
        if (animator != null)
        {
            coll.enabled = false;
            animator.Play("Disappear");
        }
    }

    public void Reveal()
    {
        animator.Play("Tap");
        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(5);
        }
        // Cleared so OnDestroy does not complete the tutorial a second time.
        tutorial = null;
        gaw.UpdateDataBase();
        coll.enabled = false;
        string name = gaw.name;

        if (revealSound != null)
        {
            SFXManager.Instance.PlaySound(revealSound);
        }

        // gaw.name is the reward's GameObject name, and NPC rewards keep their sprite hidden.
        if (name.Equals("Beaver") ||
                name.Equals("Chicken") ||
                name.Equals("Pig"))
        {
            print("not showing icon for NPC " + name);
        }
        else
        {
            gaw.Enable = true;
        }
    }

    private void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (animator != null)
                {
                    if (eventObject.animationState.name.Equals("Appear"))
                    {
                        animator.Play("Float");
                    }

                    // Destroying the crate also destroys the reward unless UpdateDataBase has
                    // already unparented it.
                    if (eventObject.animationState.name.Equals("Tap"))
                    {
                        StopCoroutine("CloseMe");
                        GameObject.Destroy(gameObject);
                    }
                    if (eventObject.animationState.name.Equals("Disappear"))
                    {
                        StopCoroutine("CloseMe");
                        GameObject.Destroy(gameObject);
                    }
                }
                break;
        }
    }
    private void OnDestroy()
    {
        // A crate destroyed before being tapped still marks tutorial 5 complete.
        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(5);
        }
        tutorial = null;
        // The MainChar events are static, so without these removals they would keep calling this
        // destroyed crate.
        MainChar.GamePotion -= OnMainCharacterKilledHandler;
        MainChar.GameWin -= OnMainCharacterKilledHandler;
        MainChar.GameLose -= OnMainCharacterKilledHandler;
        if (Removed != null)
        {
            Removed(gaw.WeaponInstance);
        }


        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
