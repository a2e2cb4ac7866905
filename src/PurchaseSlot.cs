using UnityEngine;
using UnityEngine.UI;

public delegate void PurchaseSlotEvent(string productId, int quantity);

/// <summary>
/// One pack of the shop: shows its cost and quantity, and its button asks to buy it.
/// </summary>
public class PurchaseSlot : MonoBehaviour
{
    public static event PurchaseSlotEvent PurchaseBegine;

    [SerializeField]
    private Text costText;

    [SerializeField]
    private Text quantityText;

    private IapPack pack;

    public void Initialize(IapPack pack)
    {
        this.pack = pack;

        costText.text = pack.cost.ToString();
        quantityText.text = pack.quantity.ToString();

        GetComponent<Button>().onClick.AddListener(OnClickHandler);
    }

    private void OnClickHandler()
    {
        if (PurchaseBegine != null)
        {
            PurchaseBegine(pack.productId, pack.quantity);
        }
    }
}
