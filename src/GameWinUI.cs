using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public delegate void GameWinUIEvent(int coins);

/// <summary>
/// The win popup (GameLoseUI extends it). It shows the round's coins and stars, and showing it
/// stores the clear of the level; its buttons play the level again, play the next one, go to the
/// map, or double the round's coins after an ad (once per win).
/// </summary>
public class GameWinUI : PopupBase
{
    public static event GameWinUIEvent DOUBELED_UP;

    // stars earned by this win
    protected int stars;

    // coins collected in the current round, as MainChar credits them
    private int roundCoins;

    // coins of the round that was won
    private int winCoins;

    private bool doubleUpUsed;

    private bool doubleUpPending;

    // the round's coins, shown when the popup opens
    [SerializeField]
    private Text coinsText;

    // the stars of the win, each with its lit star as its first child
    [SerializeField]
    private Transform[] starIcon;

    // the next level button, where tutorial step 8 points
    [SerializeField]
    private Transform nextButton;

    private Tutorial tutorial;

    protected override void InitializeEvents()
    {
        base.InitializeEvents();

        MainChar.GameWin += ShowPopup;
        MainChar.GameLose += OnGameLoseHandler;
        PauseUI.REPLAY += OnRoundLeftHandler;
        PauseUI.SHOW_MAIN_MENU += OnRoundLeftHandler;
        GiveAwayWeapon.CoinsRecieved += OnCoinsRecievedHandler;
        CoinsDoubleUpUI.DOUBELED_UP_COINS += OnDoubeledUpCoinsHandler;
    }

    protected virtual void ShowPopup(MainChar mainChar)
    {
        stars = Math.Max(1, 3 - mainChar.AttemptCount);

        winCoins = roundCoins;
        roundCoins = 0;

        doubleUpUsed = false;
        doubleUpPending = false;

        if (coinsText != null)
        {
            coinsText.text = winCoins.ToString();
        }

        // set star rating
        if (starIcon != null)
        {
            for (int i = 0; i < starIcon.Length; i++)
            {
                starIcon[i].GetChild(0).gameObject.SetActive(i < stars);
            }
        }

        Show();
    }

    private void OnCoinsRecievedHandler(int coins)
    {
        roundCoins += RootUI.cleared ? coins / GameData.Instance.ReplayCoinsDevider : coins;
    }

    private void OnGameLoseHandler(MainChar mainChar)
    {
        roundCoins = 0;
    }

    private void OnRoundLeftHandler()
    {
        roundCoins = 0;
    }

    protected override void Shown()
    {
        base.Shown();

        tutorial = nextButton != null ? TutorialHandler.Instance.GetUnfinishedTutorialById(8) : null;
        if (tutorial != null)
        {
            StartCoroutine(DisplayTutorial());
        }
    }

    // tutorial step 8 points at the next level button once the popup has moved in
    private IEnumerator DisplayTutorial()
    {
        yield return new WaitForEndOfFrame();

        TutorialHandler.Instance.DisplayUI(8, nextButton.position);
    }

    // every button that closes the popup completes tutorial step 8
    public override void Hide()
    {
        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(8);
        }
        tutorial = null;

        base.Hide();
    }

    protected override void UpdateDatabase()
    {
        base.UpdateDatabase();

        updateDB(true, stars);
    }

    /// <summary>
    /// A clear stores cleared and the better star count of the selected level, unlocks the next
    /// level and raises UserLevel past the cleared one; anything else stores nothing.
    /// </summary>
    protected virtual void updateDB(bool cleared = false, int stars = 0)
    {
        if (!cleared)
        {
            return;
        }

        SqliteDatabase database = GameData.Instance.Database;

        Node node = NodesManager.Instance.GetNodeById(RootUI.selectedLevel);
        node.Cleared = true;
        node.StarRating = Math.Max(node.StarRating, stars);
        database.ExecuteNonQuery("UPDATE Levels SET cleared = @p0, stars = @p1 WHERE id = @p2",
            true.ToString(), node.StarRating, node.Id);

        Node next = NodesManager.Instance.GetNodeById(node.Id + 1);
        if (next != null)
        {
            next.Locked = false;
            database.ExecuteNonQuery("UPDATE Levels SET locked = @p0 WHERE id = @p1", false.ToString(), next.Id);
        }

        if (GameData.Instance.UserLevel < node.Id + 1)
        {
            GameData.Instance.UserLevel = node.Id + 1;
        }
    }

    // play again button
    public virtual void HideUI()
    {
        lastAction = "play";

        Hide();
    }

    // next level button
    public void NextLevel()
    {
        lastAction = "next";

        Hide();
    }

    // level selection button
    public void ShowLevelSelection()
    {
        lastAction = "level_selection";

        Hide();
    }

    // double-up button: an ad watched to the end doubles the round's coins
    public void DoubleUp()
    {
        if (doubleUpUsed || !GameData.Instance.IsAdsAvailable)
        {
            return;
        }

        doubleUpUsed = true;

        ShowOptions options = new ShowOptions { resultCallback = OnDoubleUpAdHandler };
        Advertisement.Show("rewardedVideo", options);
    }

    private void OnDoubleUpAdHandler(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            doubleUpPending = true;

            if (DOUBELED_UP != null)
            {
                DOUBELED_UP(winCoins);
            }
        }
    }

    // the round's coins are credited already, so only the extra part is added
    private void OnDoubeledUpCoinsHandler(int coins)
    {
        if (!doubleUpPending)
        {
            return;
        }

        doubleUpPending = false;

        GameData.Instance.Coins += coins - winCoins;
    }

    protected override void Closed()
    {
        base.Closed();

        switch (lastAction)
        {
            case "play":
                rootUI.StartLevel(RootUI.selectedLevel);
                break;

            case "next":
                rootUI.StartLevel(RootUI.selectedLevel + 1);
                break;

            case "level_selection":
                rootUI.ShowMainMenu();
                break;

            default:
                break;
        }
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        MainChar.GameWin -= ShowPopup;
        MainChar.GameLose -= OnGameLoseHandler;
        PauseUI.REPLAY -= OnRoundLeftHandler;
        PauseUI.SHOW_MAIN_MENU -= OnRoundLeftHandler;
        GiveAwayWeapon.CoinsRecieved -= OnCoinsRecievedHandler;
        CoinsDoubleUpUI.DOUBELED_UP_COINS -= OnDoubeledUpCoinsHandler;
    }
}
