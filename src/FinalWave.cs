/*
 * Shows a final wave banner when EnemyManager raises FinalWave: it plays the opening animation and
 * schedules a close three seconds later. Replay, main menu, win and loss each close it early.
 * Closing plays the closing animation, and the object deactivates itself when that animation's
 * loop completes.
 */
using UnityEngine;
using DragonBones;

public class FinalWave : MonoBehaviour {
  
    [SerializeField]
    protected DragonBones.Animation animator;
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;
    [SerializeField]
    protected string openingState = "Apprear";
    [SerializeField]
    protected string closingState = "Disappear";

    /// <summary>
    /// Subscribes in Awake and unsubscribes in OnDestroy, so the handlers stay attached while the
    /// object is inactive.
    /// </summary>
    virtual protected void Awake(){
        _armatureComponent = base.GetComponentInChildren<UnityArmatureComponent>();
        EnemyManager.FinalWave += OnFinalWaveGenerated;
        PauseUI.REPLAY += OnGameRaplayHandler;
        PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
        MainChar.GameLose += OnGameWinHandler;
        MainChar.GameWin += OnGameWinHandler;
    }

    private void OnGameRaplayHandler(){
        AutoClose();
    }

    private void OnShowMainMenuHandler(){
        AutoClose();
    }

    /// <summary>
    /// Handles both GameWin and GameLose, which are routed here.
    /// </summary>
    virtual protected void OnGameWinHandler(MainChar mainChar){
        AutoClose();
    }

    private void OnFinalWaveGenerated(bool generated){
        gameObject.SetActive(true);
        animator.Play(openingState, 1);
        // AutoClose cancels this pending call, so an early close does not replay the closing
        // animation three seconds later.
        Invoke("AutoClose", 3);
    }

    void Start () {
        if (_armatureComponent != null) {
            animator = _armatureComponent.armature.animation;
            if (!_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
                _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
        _armatureComponent.gameObject.SetActive(false);
    }

    private void AutoClose(){
        CancelInvoke("AutoClose");
        animator.Play(closingState, 1);
    }

    /// <summary>
    /// Only the closing animation deactivates the object; the opening animation's loop completing
    /// does nothing.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject) {
        switch (type) {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == openingState) {
                } else if (eventObject.animationState.name == closingState) {
                    gameObject.SetActive(false);
                }
                break;
        }
    }
    private void OnDestroy() {   
        EnemyManager.FinalWave -= OnFinalWaveGenerated;
        PauseUI.REPLAY -= OnGameRaplayHandler;
        PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;
        MainChar.GameWin -= OnGameWinHandler;
        MainChar.GameLose -= OnGameWinHandler;
        if (_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

    }
}
