/*
 * Tracks the player's health and runs the potion handshake. When TakeDamage brings health to zero,
 * it sets waitingForPotion and raises GamePotion, and further damage is ignored.
 * HandlePosionResponse then restores full health or raises GameLose and destroys the character.
 * Initialize sets health and subscribes to the give-away and pause events; OnDestroy removes them,
 * so each clone needs one Initialize.
 */
using UnityEngine;

public delegate void MainCharEvent(MainChar mainChar);

/// <summary>
/// The player's character at the house (tagged Player), one clone a round. Enemies take its
/// health; at zero it asks for a potion (GamePotion) and waits for the answer. It collects the
/// coins, health and potions of the give-aways, and goes when its round ends.
/// </summary>
public class MainChar : MonoBehaviour
{
    public static event MainCharEvent GameLose;
    public static event MainCharEvent GameWin;
    public static event MainCharEvent GamePotion;

    public GameInit gameInit;

    [SerializeField]
    private double maxHealth = 100;

    [SerializeField]
    private TextMesh healthText;

    private double health;
    private bool waitingForPotion;
    /// <summary>
    /// Nothing in this class reads this or adsUsed; they are only stored through their properties.
    /// </summary>
    private int attemptCount;
    private bool adsUsed;

    public void Initialize()
    {
        health = maxHealth;
        ShowHealth();
        GiveAwayWeapon.CoinsRecieved += OnCoinsRecieved;
        GiveAwayWeapon.HealthChanged += OnHealthChanged;
        GiveAwayWeapon.PotionChanged += OnPotionChanged;
        PauseUI.REPLAY += OnRoundLeft;
        PauseUI.SHOW_MAIN_MENU += OnRoundLeft;
    }

    /// <summary>
    /// Damage is ignored while the potion question is open.
    /// </summary>
    public void TakeDamage(double damage)
    {
        if (waitingForPotion)
        {
            return;
        }
        // Clamped at zero: 10 health hit for 25 leaves 0, not -15.
        health = System.Math.Max(0, health - damage);
        ShowHealth();
        if (health <= 0)
        {
            waitingForPotion = true;
            if (GamePotion != null)
            {
                GamePotion(this);
            }
        }
    }

    public void HandlePosionResponse(bool revive)
    {
        // An answer with no open question is ignored, so a second answer does nothing.
        if (!waitingForPotion)
        {
            return;
        }
        waitingForPotion = false;
        if (revive)
        {
            health = maxHealth;
            ShowHealth();
        }
        else
        {
            if (GameLose != null)
            {
                GameLose(this);
            }
            Destroy(gameObject);
        }
    }

    public void Win()
    {
        if (GameWin != null)
        {
            GameWin(this);
        }
        Destroy(gameObject);
    }

    private void OnCoinsRecieved(int coins)
    {
        // Coins from a previously cleared level are divided: 50 coins with a divider of 2 adds 25.
        GameData.Instance.Coins += RootUI.cleared ? coins / GameData.Instance.ReplayCoinsDevider : coins;
    }

    private void OnHealthChanged(int amount)
    {
        // Capped at maxHealth: 90 plus 25 gives 100 with the default maximum.
        health = System.Math.Min(maxHealth, health + amount);
        ShowHealth();
    }

    private void OnPotionChanged(int amount)
    {
        GameData.Instance.Potions += amount;
    }

    private void OnRoundLeft()
    {
        Destroy(gameObject);
    }

    private void ShowHealth()
    {
        if (healthText != null)
        {
            // Rounded up, so 0.4 health left shows 1 rather than 0.
            healthText.text = System.Math.Ceiling(health).ToString();
        }
    }

    public int AttemptCount
    {
        get { return attemptCount; }
        set { attemptCount = value; }
    }

    public bool AdsUsed
    {
        get { return adsUsed; }
        set { adsUsed = value; }
    }

    private void OnDestroy()
    {
        GiveAwayWeapon.CoinsRecieved -= OnCoinsRecieved;
        GiveAwayWeapon.HealthChanged -= OnHealthChanged;
        GiveAwayWeapon.PotionChanged -= OnPotionChanged;
        PauseUI.REPLAY -= OnRoundLeft;
        PauseUI.SHOW_MAIN_MENU -= OnRoundLeft;
    }
}
