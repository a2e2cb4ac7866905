/*
 * Reuses the win popup for a loss: it opens on GameLose, and shows the play button only once the
 * node with id 1 is cleared. Every result is recorded as not cleared with zero stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLoseUI : GameWinUI {

    [SerializeField]
    private Button playButton;

    /// <summary>
    /// The base is not called, so this popup does not get the base class's subscriptions and opens
    /// only on GameLose.
    /// </summary>
    protected override void InitializeEvents() {
        MainChar.GameLose += this.ShowPopup;
    }

    public override void Show(string targetAction) {
        base.Show(targetAction);
        Node node = NodesManager.Instance.GetNodeById(1);
        playButton.gameObject.SetActive(node.Cleared);
    }

    protected override void Shown() {
        base.Shown();
    }

    public override void HideUI() {
	  	lastAction = "play";
	  	Hide ();
    }

    protected override void updateDB(bool cleared = false, int stars = 0) {
        // Ignores the incoming values and passes not cleared and zero stars to the base.
        base.updateDB(false, 0);
    }

    protected override void RemoveEvents() {
        base.RemoveEvents();
        MainChar.GameLose -= this.ShowPopup;
    }

    public void ShowLevelSelection(){
        lastAction = "level_selection";
        Hide();
    }

}
