using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The hub of the game scene: starts the game's data and popups, shows the level map (level 1 until
/// it is cleared), starts the rounds, opens the shop from the map and as the continue popup's mini
/// shop, and sets the music per screen.
/// </summary>
public class RootUI : MonoBehaviour
{
    // level of the current round, and whether it was cleared before
    public static int selectedLevel;
    public static bool cleared;

    [SerializeField]
    private GameInit gameInit;

    [SerializeField]
    private HudUI hudUI;

    [SerializeField]
    private LevelSelectionUI levelSelectionUI;

    [SerializeField]
    private List<PopupBase> popups;

    [SerializeField]
    private BuyShopPanel buyShopPanel;

    // the level's number on the HUD
    [SerializeField]
    private Text levelText;

    // the freeze particles
    [SerializeField]
    private GameObject particles;

    // the flash overlay
    [SerializeField]
    private CanvasGroup flashBack;

    // the continue popup that opened the mini shop
    private ContinueUI continueUI;

    private void Awake()
    {
        NodeUI.LEVEL_SELECTED += OnLevelSelectedHandler;
        PauseUI.REPLAY += OnReplayHandler;
        ContinueUI.ShowMiniShop += OnShowMiniShopHandler;
        EnemyManager.FinalWave += OnFinalWaveHandler;
        MainChar.GameWin += OnGameWinHandler;
        MainChar.GameLose += OnGameLoseHandler;
    }

    private void Start()
    {
        GameData.Instance.CreateDatabase();
        GameData.Instance.Initialize();
        NodesManager.Instance.ParseData();
        TutorialHandler.Instance.Initialize();
        CardFoundHandler.Instance.Initialize();

        foreach (PopupBase popup in popups)
        {
            popup.Initialize(this);
        }

        buyShopPanel.Initialize();
        buyShopPanel.gameObject.SetActive(false);

        StartCoroutine(InitializeBonusDays());

        SoundManager.Instance.PlayBackgroundMusic(GameData.Instance.IsSoundOn);
        SFXManager.Instance.PlayBackgroundMusic(GameData.Instance.IsSfxOn);

        if (GameData.Instance.skipMainMenu)
        {
            GameData.Instance.skipMainMenu = false;
            StartLevel(1);
        }
        else
        {
            ShowMainMenu();
        }
    }

    // The daily bonus popup listens from its Start and is hidden by its Initialize's zero-length
    // tween; the bonus is raised after both.
    private IEnumerator InitializeBonusDays()
    {
        yield return null;

        BonusDaysData.Instance.Initialize();
    }

    private void OnLevelSelectedHandler(Node node)
    {
        StartLevel(node.Id);
    }

    private void OnReplayHandler()
    {
        StartLevel(selectedLevel);
    }

    /// <summary>
    /// Starts a round of that level; with no such level (past the last one) it shows the map.
    /// </summary>
    public void StartLevel(int levelId)
    {
        Node node = NodesManager.Instance.GetNodeById(levelId);
        if (node == null)
        {
            ShowMainMenu();
            return;
        }

        selectedLevel = node.Id;
        cleared = node.Cleared;

        levelSelectionUI.gameObject.SetActive(false);
        hudUI.gameObject.SetActive(true);

        SoundManager.Instance.PlayState(SoundManager.State.Normal);

        gameInit.StartRound();
    }

    public void ShowMainMenu()
    {
        // the map refuses level 1 in tutorial mode (NodeUI): until it is cleared, it is played again
        if (!NodesManager.Instance.GetNodeById(1).Cleared)
        {
            StartLevel(1);
            return;
        }

        gameInit.Hide();
        hudUI.gameObject.SetActive(false);

        levelSelectionUI.gameObject.SetActive(true);
        levelSelectionUI.Initialize();

        SoundManager.Instance.PlayState(SoundManager.State.Menu);
    }

    public void ShowRoundInfo()
    {
        levelText.text = "Level " + selectedLevel;
    }

    public void ResetParticleState()
    {
        particles.SetActive(false);
    }

    public void ShowParticles(bool show)
    {
        particles.SetActive(show);
    }

    // fades the overlay in (block) or out
    public void ShowFlashBack(bool block)
    {
        flashBack.DOFade(block ? 1f : 0f, 0.5f);
    }

    private void OnShowMiniShopHandler(ContinueUI ui)
    {
        continueUI = ui;

        ShowShop();
    }

    // the map's shop button
    public void ShowShop()
    {
        buyShopPanel.gameObject.SetActive(true);
        buyShopPanel.Activate = true;
    }

    // the shop's close button
    public void CloseShop()
    {
        buyShopPanel.Activate = false;
        buyShopPanel.gameObject.SetActive(false);

        if (continueUI != null)
        {
            continueUI.CloseWithoutContinue();
            continueUI = null;
        }
    }

    private void OnFinalWaveHandler(bool generated)
    {
        SoundManager.Instance.PlayState(SoundManager.State.Intense);
    }

    private void OnGameWinHandler(MainChar mainChar)
    {
        SoundManager.Instance.PlayState(SoundManager.State.End);
    }

    private void OnGameLoseHandler(MainChar mainChar)
    {
        SoundManager.Instance.PlayState(SoundManager.State.GameOver);
    }

    private void OnDestroy()
    {
        NodeUI.LEVEL_SELECTED -= OnLevelSelectedHandler;
        PauseUI.REPLAY -= OnReplayHandler;
        ContinueUI.ShowMiniShop -= OnShowMiniShopHandler;
        EnemyManager.FinalWave -= OnFinalWaveHandler;
        MainChar.GameWin -= OnGameWinHandler;
        MainChar.GameLose -= OnGameLoseHandler;
    }
}
