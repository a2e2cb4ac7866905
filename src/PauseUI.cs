/*
 * Pause popup built on PopupBase. HudUI.GAME_PAUSED opens it, and the unpause, replay and level
 * selection buttons store an action in lastAction and start the close. PopupBase calls Closed
 * during the close sequence, and only then is the matching static event raised. The settings
 * button raises its event at once and leaves the popup open.
 */
using UnityEngine;
using DragonBones;
using DG.Tweening;
using UnityEngine.UI;

public delegate void PauseUIEvent();

public class PauseUI : PopupBase
{
    public static event PauseUIEvent GAME_UN_PAUSED;
    public static event PauseUIEvent REPLAY;
    public static event PauseUIEvent SHOW_MAIN_MENU;
    public static event PauseUIEvent SHOW_SETTING_MENU;

    // override initialize events
    protected override void InitializeEvents()
    {
        HudUI.GAME_PAUSED += ShowPopup;
    }

    private void ShowPopup()
    {
        Show();

        // animator is the DragonBones animation that Show picks up from the armature; a timeScale
        // of 2 doubles its playback speed.
        animator.timeScale = 2f;
    }

    // override active status for this popup
    protected override void Shown()
    {
        // buttons[0] is enabled only once node 1 has been cleared, so the order of the buttons
        // list matters.
        base.Shown();

        // bit of a hack for level ordering
        buttons[0].interactable = NodesManager.Instance.GetNodeById(1).Cleared;
    }

    // hide
    public void HideUI()
    {
        lastAction = "unpause";

        Hide();
    }

    // replay button
    public void Replay()
    {
        lastAction = "replay";

        Hide();
    }

    // setting button
    public void Settings()
    {
        lastAction = "settings";

        SFXManager.Instance.PlaySoundTap();

        if (SHOW_SETTING_MENU != null)
        {
            SHOW_SETTING_MENU.Invoke();
        }
    }

    // level selection button
    public void ShowLevelSelection()
    {
        lastAction = "level_selection";

        Hide();
    }
    
    // override close popup
    protected override void Closed()
    {
        base.Closed();

        // A "settings" action, or none, matches no case, so closing then raises nothing. Level
        // selection both raises SHOW_MAIN_MENU and asks rootUI to show the main menu.
        switch (lastAction)
        {
            case "unpause":
                SFXManager.Instance.PlaySoundTap();
                if (GAME_UN_PAUSED != null)
                {
                    GAME_UN_PAUSED.Invoke();
                }
                break;

            case "replay":
                SFXManager.Instance.PlaySoundTap();
                if (REPLAY != null)
                {
                    REPLAY.Invoke();
                }
                break;

            case "level_selection":
                SFXManager.Instance.PlaySoundTap();
                if (SHOW_MAIN_MENU != null)
                {
                    SHOW_MAIN_MENU.Invoke();
                }
                
                if (rootUI != null)
                {
                    rootUI.ShowMainMenu();
                }
                break;

            default:
                break;
        }
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        // The static subscription made in InitializeEvents is dropped here, which PopupBase runs
        // from OnDestroy.
        HudUI.GAME_PAUSED -= ShowPopup;
    }
}
