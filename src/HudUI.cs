/*
 * Shows the round's HUD and turns taps on the field into actions. Each frame, Update refreshes
 * every weapon button's count from WeaponsManager. On a fresh press while unpaused, it reveals a
 * give-away holder under the tap, or else drops the selected weapon there. The selection lives in
 * selectedWeapon and in GameData's dragging flag, which SelectWeapon and Deselect set together.
 * Pause and collect events are subscribed in Awake and dropped in OnDestroy, so they stay while
 * the HUD is inactive, whereas the coin and potion events follow OnEnable and OnDisable.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public delegate void HudUIEvent();

/// <summary>
/// The in-round HUD: coins and potions, the pause button, and one button per secondary weapon
/// (named after the weapon, its Text child showing the count). A tap on the field reveals the
/// give-away under it, or drops the selected weapon there; a collected weapon flies to its button.
/// </summary>
public class HudUI : MonoBehaviour
{
    public static event HudUIEvent GAME_PAUSED;

    [SerializeField]
    private Transform headIcon;

    [SerializeField]
    private Text coinsText;

    [SerializeField]
    private Text potionsText;

    [SerializeField]
    private List<Button> weaponButtons;

    // Named after the weapons; each carries a Bullet.
    [SerializeField]
    private List<GameObject> weaponPrefabs;

    /// <summary>
    /// Null means no weapon is chosen; a successful drop clears it, so each selection places one
    /// weapon.
    /// </summary>
    private string selectedWeapon;

    private bool paused;

    private void Awake()
    {
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        PauseUI.REPLAY += OnGameUnPausedHandler;
        GiveAwayWeapon.Collect += OnCollectHandler;
    }

    /// <summary>
    /// Runs each time the HUD is shown, clearing any pause state and selection left from the last
    /// round.
    /// </summary>
    private void OnEnable()
    {
        paused = false;
        Deselect();

        GameData.CoinsChanged += OnCoinsChangedHandler;
        GameData.PotionsChanged += OnPotionsChangedHandler;

        // The change events only report later changes, so the current values are written here
        // first.
        OnCoinsChangedHandler(GameData.Instance.Coins);
        OnPotionsChangedHandler(GameData.Instance.Potions);
    }

    private void OnDisable()
    {
        GameData.CoinsChanged -= OnCoinsChangedHandler;
        GameData.PotionsChanged -= OnPotionsChangedHandler;
    }

    private void OnCoinsChangedHandler(int coins)
    {
        coinsText.text = coins.ToString();
    }

    private void OnPotionsChangedHandler(int potions)
    {
        potionsText.text = potions.ToString();
    }

    // pause button
    public void Pause()
    {
        // Repeated taps raise GAME_PAUSED only once until an unpause or replay clears the flag.
        if (paused)
        {
            return;
        }

        paused = true;

        if (GAME_PAUSED != null)
        {
            GAME_PAUSED();
        }
    }

    private void OnGameUnPausedHandler()
    {
        paused = false;
    }

    // a collected weapon flies to its button and goes
    private void OnCollectHandler(string weaponName, Transform item)
    {
        Button button = weaponButtons.Find(b => b.name == weaponName);
        // With no button of that name, the item tweens to its own position, so it simply waits
        // half a second and is destroyed.
        Vector3 target = button != null ? button.transform.position : item.position;
        item.DOMove(target, 0.5f).OnComplete(() => Destroy(item.gameObject));
    }

    // weapon buttons: each passes its weapon's name
    public void SelectWeapon(string weaponName)
    {
        selectedWeapon = weaponName;
        GameData.Instance.isDraggingScondaryWeapon = true;
    }

    private void Deselect()
    {
        selectedWeapon = null;
        GameData.Instance.isDraggingScondaryWeapon = false;
    }

    private void Update()
    {
        ShowWeaponCounts();

        // Counts are refreshed even while paused; taps are read only on the frame the button goes
        // down.
        if (paused || !Input.GetMouseButtonDown(0))
        {
            return;
        }

        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The world point gets z 0 so both the overlap test and the spawned weapon lie on the 2D
        // plane.
        point.z = 0f;

        Collider2D hit = Physics2D.OverlapPoint(point);
        GiveAwayWeaponHolder holder = hit != null ? hit.GetComponent<GiveAwayWeaponHolder>() : null;
        // A give-away under the tap takes the tap, and the weapon selection stays for a later tap.
        if (holder != null)
        {
            holder.Reveal();
            return;
        }

        if (GameData.Instance.isDraggingScondaryWeapon && selectedWeapon != null)
        {
            Weapon weapon = WeaponsManager.Instance.GetWeaponByName(selectedWeapon);
            // With a count of zero nothing spawns and the selection stays. With a count of 3, one
            // weapon is placed and 2 is written back through the Count setter.
            if (weapon.Count > 0)
            {
                GameObject prefab = weaponPrefabs.Find(p => p.name == selectedWeapon);
                GameObject bullet = Instantiate(prefab, point, Quaternion.identity);
                bullet.name = prefab.name;
                bullet.SetActive(true);
                bullet.GetComponent<Bullet>().Initialize(selectedWeapon);

                weapon.Count = weapon.Count - 1;

                Deselect();
            }
        }
    }

    private void ShowWeaponCounts()
    {
        foreach (Button button in weaponButtons)
        {
            Weapon weapon = WeaponsManager.Instance.GetWeaponByName(button.name);
            button.GetComponentInChildren<Text>().text = weapon.Count.ToString();
        }
    }

    public Transform HeadIcon
    {
        get
        {
            return headIcon;
        }
    }

    public Transform CoinsText
    {
        get
        {
            return coinsText.transform;
        }
    }

    public Transform PotionsText
    {
        get
        {
            return potionsText.transform;
        }
    }

    private void OnDestroy()
    {
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        PauseUI.REPLAY -= OnGameUnPausedHandler;
        GiveAwayWeapon.Collect -= OnCollectHandler;
    }
}
