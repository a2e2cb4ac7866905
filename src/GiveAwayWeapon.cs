/*
 * Holds one reward inside a crate: coins, health, potions, an NPC unlock or a weapon, chosen by
 * the parameter name given to Initialize. When revealed, UpdateDataBase raises the matching static
 * event. For a weapon, it instead adds the stored count to the weapon, detaches itself and raises
 * Collect. The Enable property shows the sprite and, for HUD-tracked rewards, flies it toward its
 * HUD element.
 */
using System;
using DG.Tweening;
using UnityEngine;

public delegate void GiveAwayWeaponEvent(int count);
public delegate void GiveAwayWeaponCollectEvent(string paramName, Transform item);

public class GiveAwayWeapon : MonoBehaviour
{

    [SerializeField]
    private int count;
    private string paramName;

    private Weapon weaponInstance;

    private SpriteRenderer spriteRend;

    public static event GiveAwayWeaponEvent HealthChanged;
    public static event GiveAwayWeaponEvent CoinsRecieved;
    public static event GiveAwayWeaponEvent PotionChanged;
    public static event GiveAwayWeaponEvent NPCFound;

    public static event GiveAwayWeaponCollectEvent Collect;

    private HudUI hudUI;

    public GiveAwayWeaponHolder parentRef;


    public override string ToString()
    {
        return this.gameObject.name;
    }

    public void Initialize(string paramName, int count, GiveAwayWeaponHolder parentRef, HudUI hudUI)
    {
        this.parentRef = parentRef;
        this.count = count;
        this.paramName = paramName;
        this.hudUI = hudUI;

        // For coins, health and potions weaponInstance stays null; every other name, NPC names
        // included, goes through the weapon lookup.
        if (paramName == "Coin" || paramName == "Health" || paramName == "Potions")
        {
        }
        else
        {
            weaponInstance = WeaponsManager.Instance.GetWeaponByName(paramName);
        }

        spriteRend = GetComponent<SpriteRenderer>();
    }

    public void UpdateDataBase()
    {
        if (paramName == "Coin")
        {
            CallBackScript pooledItem = MessagePool.Instance.GetPooledObject();
            pooledItem.transform.position = transform.position;
            // With RootUI.cleared set, the popup shows the integer quotient. For example, 10 coins
            // with a divider of 3 show 3, while CoinsRecieved still receives the full 10.
            int coinswon = RootUI.cleared ? count / GameData.Instance.ReplayCoinsDevider : count;
            string coinstr = coinswon.ToString();

            pooledItem.Tween(coinstr);

            if (CoinsRecieved != null)
            {
                CoinsRecieved(count);
            }
        }
        else if (paramName == "Health")
        {
            if (HealthChanged != null)
            {
                HealthChanged(count);
            }
        }
        else if (paramName == "Potions")
        {
            if (PotionChanged != null)
            {
                PotionChanged(count);
            }
        }
        else if (paramName == "Chicken" || paramName == "Beaver" || paramName == "Pig")
        {
            NPCManager.Instance.UnlockNPC(paramName, false);
            if (NPCFound != null)
            {
                NPCFound(count);
            }
        }
        else
        {
            var table = "Weapons";
            var query = "select * from " + table;
            var dt = GameData.Instance.Database.ExecuteQuery(query);
            var rows = dt.Rows;
            var countFromDb = 0;
            // Every row is scanned, so if several rows share the name the last one wins. With no
            // match the base stays 0, and the weapon ends up with just this reward's count.
            foreach (var row in rows)
            {
                if (row["name"].ToString().Equals(paramName))
                {
                    countFromDb = int.Parse(row["counts"].ToString());
                }

            }

            countFromDb += this.count;

            // For example, 2 stored plus a reward of 3 sets Count to 5.
            weaponInstance.Count = countFromDb;
            // Unparenting with the world position kept lets the icon outlive the holder, which
            // destroys itself after its tap animation.
            transform.SetParent(null, true);
            if (Collect != null)
            {
                Collect(paramName, transform);
            }
        }
    }

    void OnDestroy()
    {

    }

    public bool Enable
    {

        get { return spriteRend.enabled; }
        set
        {
            spriteRend.enabled = value;
            if (value)
            {
                // These checks use the GameObject name, not paramName, so the fly-to-HUD effect
                // runs only when the object is named after its reward type.
                if (name == "Health" || name == "Coin" || name == "Potions")
                {
                    if (hudUI != null)
                    {
                        Vector2 holderVec2 = Vector2.one;
                        if (name == "Health")
                        {
                            holderVec2 = hudUI.HeadIcon.position;
                        }
                        else if (name == "Coin")
                        {
                            holderVec2 = hudUI.CoinsText.position;
                        }
                        else if (name == "Potions")
                        {
                            holderVec2 = hudUI.PotionsText.position;
                        }
                        // HUD positions are screen coordinates and are converted through the main
                        // camera. The icon shrinks to half size over 0.25 s, then moves there over
                        // 0.5 s once the shrink ends.
                        Vector2 fromPosition = Camera.main.ScreenToWorldPoint(holderVec2);
                        transform.DOScale(0.5f, 0.25f);
                        transform.DOMove(fromPosition, 0.5f).SetDelay(0.25f).SetEase(Ease.InCubic);
                    }
                }
            }
        }
    }

    public Weapon WeaponInstance
    {
        get
        {
            return this.weaponInstance;
        }
    }

}
