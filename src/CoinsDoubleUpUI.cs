/*
 * Popup that shows a doubled coin reward after GameWinUI raises DOUBELED_UP, then reports the
 * doubled amount through DOUBELED_UP_COINS once it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public delegate void CoinsDoubleUpUIEvent(int coins);

public class CoinsDoubleUpUI : PopupBase
{
    public static event CoinsDoubleUpUIEvent DOUBELED_UP_COINS;

    protected int doubeledScore;

    [SerializeField]
    private Text scoreToDisplay;

    protected override void InitializeEvents()
    {
        GameWinUI.DOUBELED_UP += new GameWinUIEvent(ShowPopup);
    }

    private void ShowPopup(int val)
    {
        // For example, a reward of 150 is shown and reported as 300.
        doubeledScore = val * 2;
        this.Show();
        scoreToDisplay.enabled = false;
    }

    protected override void Shown()
    {
        base.Shown();
        if(scoreToDisplay != null)
        {
            scoreToDisplay.enabled = true;
            scoreToDisplay.DOText(doubeledScore.ToString(), 0.5f, true, ScrambleMode.Numerals);
            // Calls Closing by name after two seconds, so the popup closes itself; with no text
            // assigned, nothing schedules it.
            Invoke("Closing", 2f);
        }
    }

    protected override void Closed()
    {
        base.Closed();
        if (DOUBELED_UP_COINS != null)
        {
            DOUBELED_UP_COINS(doubeledScore);
        }
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        GameWinUI.DOUBELED_UP -= new GameWinUIEvent(ShowPopup);
    }
}
