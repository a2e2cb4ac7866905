using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The equipped weapon cards, stored in their slots when the map first shows. A card's remove
/// button (CardEquipButton.UnEquip) frees the slot that weapon holds in
/// GameData.shopSelectedItems and hides the card.
/// </summary>
public class EquipmentHandler : MonoBehaviour
{
    [SerializeField]
    private List<CardEquipButton> cards;

    private void Awake()
    {
        CardEquipButton.UnEquip += OnUnEquipHandler;
    }

    // The cards are the equipped weapons, one a slot in WEAPON_PICKS order: the first, the
    // Shotgun, in PRIMARY.
    private void Start()
    {
        WeaponsManager.Instance.ParseData();
        for (int slot = 0; slot < cards.Count; slot++)
        {
            cards[slot].Initialize(this);
            GameData.Instance.shopSelectedItems[slot] = WeaponsManager.Instance.GetWeaponByName(cards[slot].name).Id;
        }
    }

    private void OnUnEquipHandler(string weaponName)
    {
        Weapon weapon = WeaponsManager.Instance.GetWeaponByName(weaponName);

        Dictionary<int, int> slots = GameData.Instance.shopSelectedItems;
        foreach (int slot in new List<int>(slots.Keys))
        {
            if (slots[slot] == weapon.Id)
            {
                slots[slot] = -1;
            }
        }

        foreach (CardEquipButton card in cards)
        {
            if (card.name == weaponName)
            {
                card.gameObject.SetActive(false);
            }
        }
    }

    private void OnDestroy()
    {
        CardEquipButton.UnEquip -= OnUnEquipHandler;
    }
}
