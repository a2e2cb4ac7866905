/*
 * Runs the in-app shop panel: it loads pack rows from the InAppPurchase database table, splits
 * them into coin and potion packs and hands them to PurchaseSlot components, keeping the last coin
 * pack for the double-up button. A purchase starts when a slot raises PurchaseSlot.PurchaseBegine
 * or when purchaseDoubleUpCoins is called. The product id is stored in currentPurchaseProductId,
 * the billing plugin is asked to buy it and an analytics event is sent. When the plugin reports
 * back, the stored id picks the reward added to GameData, and the static PurchaseFinished event
 * tells listeners the type, quantity and outcome. Billing and slot events are subscribed in
 * OnEnable and removed in OnDisable, so results arrive only while the panel object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// On success, type is "Coins", "Potions" or "double up coins"; when success is false, type is an
/// empty string and quantity is 0.
/// </summary>
public delegate void BuyShopPanelEvent (string type, int quantity, bool success);

public class BuyShopPanel : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners subscribe without a panel reference; it is raised after a reward has
    /// been granted or after a transaction has failed.
    /// </summary>
    public static event BuyShopPanelEvent PurchaseFinished;

    [SerializeField]
    private RectTransform baseRect;

    [SerializeField] 
    private RectTransform content;

    [SerializeField]
    private List<PurchaseSlot> slots;

    private bool initialized;

    /// <summary>
    /// Filled once by Initialize in table row order; the last entry is the pack sold through the
    /// double-up button and gets no slot.
    /// </summary>
    private List<IapPack> coinsPack = new List<IapPack>();
    private List<IapPack> potionsPack = new List<IapPack>();

    // Current Item
    private string currentPurchaseProductId;

    [SerializeField]
    private AudioClip purchaseSound;

    [SerializeField]
    private Button doubleUpCoins;
    
    // cost text
    [SerializeField]
    private Text costText;

    // use this for initialization
    void Start ()
    {
        // Zero-duration tween, so content jumps to world y 0 at start; showing the panel later
        // moves it to y 10 once the scale-in finishes.
        content.DOMoveY(0f, 0f);
    }

    /// <summary>
    /// Buys the last coin pack loaded by Initialize, the one kept out of the slots; coinsPack must
    /// not be empty here or the index is -1.
    /// </summary>
    public void purchaseDoubleUpCoins(){
        IapPack pack = coinsPack[coinsPack.Count - 1];
        OnInAppPurchaseBegineHandler (pack.productId, pack.quantity);
    }

    /// <summary>
    /// Only one purchase is tracked: a second call before the result arrives replaces
    /// currentPurchaseProductId, and the result handlers reward whichever id is stored at that
    /// moment.
    /// </summary>
    private void OnInAppPurchaseBegineHandler(string productId, int quantity)
    {
        if (purchaseSound != null)
        {
            SFXManager.Instance.PlaySound(purchaseSound);
        }
        
        currentPurchaseProductId = productId;
        
        ConsoleApp.Log ("purchasing product with id: " + currentPurchaseProductId);
        var billingProduct = NPBinding.Billing.GetStoreProduct (productId);
        // This log records whether the plugin found a store product for the id.
        ConsoleApp.Log ("purchasing product with id: " + currentPurchaseProductId + ", product is null: " + (billingProduct == null));
        NPBinding.Billing.BuyProduct (billingProduct);

        string eventName = "PurchaseStart";
        // The analytics event records level, potions and coins before any reward is added, plus
        // the store description, or an empty string when no product was found.
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add ("level", GameData.Instance.UserLevel);
        eventParams.Add ("potions", GameData.Instance.Potions);
        eventParams.Add ("coins", GameData.Instance.Coins);
        eventParams.Add ("product", currentPurchaseProductId);
        eventParams.Add ("description", billingProduct != null ? billingProduct.Description : string.Empty);
        eventParams.Add ("version", Application.version);
        
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParams);
    }
	
	public void Initialize ()
    {
        // Runs once per component: the flag is set before the slots check, so a call made while
        // slots is empty still blocks later loading.
        if (initialized)
        {
            return;
        }
        
        initialized = true;

        // get iapModels data
        if (slots != null && slots.Count > 0)
        {
            string sql = "InAppPurchase";
            
            string query = "select * from " + sql;
            
            // Every row of the table is read, and each becomes an IapPack whose product id always
            // comes from the android column.
            DataTable dataTable = GameData.Instance.Database.ExecuteQuery(query);
            
            List<DataRow> rows = dataTable.Rows;

            IapPack iap = null;
            foreach (DataRow row in rows)
            {
                // Convert.ToBoolean on the text accepts only "True" or "False" in any letter case
                // and throws a FormatException on anything else, such as "1"; cost and quantity
                // likewise throw on non-numeric text.
                bool isPosion = Convert.ToBoolean(row["isPosion"].ToString());
                double cost = Convert.ToDouble(row["cost"].ToString());
                int quantity = int.Parse(row["quantity"].ToString());				
				string product_id;
                product_id = row["android"].ToString();

                iap = new IapPack(isPosion, cost, quantity, product_id);

                if (isPosion)
                {
                    potionsPack.Add(iap);
                }
                else
                {
                    coinsPack.Add(iap);
                }
            }
            
            // Slots are filled coins first, then potions, from index 0 upward. With 4 coin rows
            // and 2 potion rows, slots 0 to 2 get coin packs 0 to 2, slots 3 and 4 get the potion
            // packs, and coin pack 3 is left for the double-up button. slots must hold at least
            // coinsPack.Count - 1 + potionsPack.Count entries or the indexer throws; extra slots
            // are left untouched.
            PurchaseSlot slot = null;
            int slotIndex = 0;
            for (int i = 0; i < coinsPack.Count - 1; i++)
            {
                slot = slots[slotIndex];
                slot.Initialize(coinsPack[i]);
                slotIndex++;
            }            
            
            for (int i = 0; i < potionsPack.Count; i++)
            {
                slot = slots[slotIndex];
                slot.Initialize(potionsPack[i]);
                slotIndex++;
            }

            // The last coin pack's cost goes on the double-up button's cost text, matching what
            // purchaseDoubleUpCoins buys.
            iap = coinsPack[coinsPack.Count - 1];
            costText.text = iap.cost.ToString();
        }
	}

	/// <summary>
	/// The getter reports whether the GameObject is active, but the setter never changes that; it
	/// only scales baseRect in or out over 0.25 s.
	/// </summary>
	public bool Activate
	{
		get 
		{
			return gameObject.activeSelf;
		}
		set
		{
			if (value)
			{
                // The double-up button stays disabled once Mode2X is set, whether it was bought
                // earlier or in this session.
                doubleUpCoins.interactable = !GameData.Instance.Mode2X;

                // show banner
                if (this.baseRect != null)
				{
					baseRect.DOScale(1f, 0.25f).SetEase(Ease.InOutExpo).SetDelay(0.1f).OnComplete (() =>
						{
							// Runs after the 0.1 s delay and the 0.25 s scale-in, snapping content
							// to world y 10 with a zero-duration tween.
							content.DOMoveY(10f, 0f);
						});
				}
			}
			else
			{
				// hide banner
				if (this.baseRect != null)
				{
					baseRect.DOScale(0f, 0.25f).SetEase(Ease.InOutExpo);
				}
			}
		}
	}
    
    /// <summary>
    /// The billing events are static, so they are removed again in OnDisable; results that arrive
    /// while the panel is disabled are not handled here.
    /// </summary>
    private void OnEnable()
    {
        VoxelBusters.NativePlugins.Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        VoxelBusters.NativePlugins.Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;

        PurchaseSlot.PurchaseBegine += OnInAppPurchaseBegineHandler;
    }

    private void OnDidFinishProductsRequest(VoxelBusters.NativePlugins.BillingProduct[] _products, string _error)
    {
        ConsoleApp.Log("product purchased success: " + currentPurchaseProductId);

        switch (currentPurchaseProductId)
        {
            case "com.mibenix.ragemo.small_coins_pack_1000":
            case "f_com.mibenix.ragemo.small_coins_pack_1000":
                GameData.Instance.Coins += 2500;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("Coins", 2500, true);
                }
                break;
            case "com.mibenix.ragemo.small.milk.pack":
            case "f_com.mibenix.ragemo.small.milk.pack":
                GameData.Instance.Potions += 10;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("Potions", 10, true);
                }
                break;
            case "com.mibenix.ragemo.medium_coins_5000":
            case "f_com.mibenix.ragemo.medium_coins_5000":
                GameData.Instance.Coins += 7500;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("Coins", 7500, true);
                }
                break;
            case "com.mibenix.ragemo.large.medium.pack":
            case "f_com.mibenix.ragemo.large.medium.pack":
                GameData.Instance.Potions += 25;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("Potions", 25, true);
                }
                break;
            case "com.mibenix.ragemo.large.coins.pack":
            case "f_com.mibenix.ragemo.large.coins.pack":
                GameData.Instance.Coins += 25000;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("Coins", 25000, true);
                }
                break;
            case "com.mibenix.ragemo.large.milk.pack":
            case "f_com.mibenix.ragemo.large.milk.pack":
                GameData.Instance.Potions += 100;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("Potions", 100, true);
                }
                break;            
            case "ultra_pack":
            case "f_ultra_pack":
                GameData.Instance.Mode2X = true;
                doubleUpCoins.interactable = false;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("double up coins", 1, true);
                }
                break;
            case "mega_pack_combo":
            case "f_mega_pack_combo":
                GameData.Instance.Coins += 75000;
                if (PurchaseFinished != null)
                {
                    PurchaseFinished.Invoke("Coins", 75000, true);
                }
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// A reward is granted only when the transaction is verified as SUCCESS and its state is
	/// PURCHASED. A null transaction, a failed verification or any other transaction state raises
	/// PurchaseFinished with an empty type, quantity 0 and success false.
	/// </summary>
	private void OnDidFinishTransaction(VoxelBusters.NativePlugins.BillingTransaction _transaction)
	{
		if (_transaction != null)
		{
			if (_transaction.VerificationState == VoxelBusters.NativePlugins.eBillingTransactionVerificationState.SUCCESS)
			{
				if (_transaction.TransactionState == VoxelBusters.NativePlugins.eBillingTransactionState.PURCHASED)
				{
	                ConsoleApp.Log("product purchased success: " + currentPurchaseProductId);

					// The reward comes from the id stored when the purchase began, not from the
					// transaction, and each id and its "f_"-prefixed form give the same reward.
					// For example, "ultra_pack" sets GameData.Mode2X, disables the double-up
					// button and reports quantity 1. An id not listed here grants nothing and
					// raises no event.
					switch (currentPurchaseProductId)
					{
						case "com.mibenix.ragemo.small_coins_pack_1000":
						case "f_com.mibenix.ragemo.small_coins_pack_1000":
							GameData.Instance.Coins += 2500;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("Coins", 2500, true);
							}
							break;
						case "com.mibenix.ragemo.small.milk.pack":
						case "f_com.mibenix.ragemo.small.milk.pack":
							GameData.Instance.Potions += 10;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("Potions", 10, true);
							}
							break;
						case "com.mibenix.ragemo.medium_coins_5000":
						case "f_com.mibenix.ragemo.medium_coins_5000":
							GameData.Instance.Coins += 7500;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("Coins", 7500, true);
							}
							break;
						case "com.mibenix.ragemo.large.medium.pack":
						case "f_com.mibenix.ragemo.large.medium.pack":
							GameData.Instance.Potions += 25;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("Potions", 25, true);
							}
							break;
						case "com.mibenix.ragemo.large.coins.pack":
						case "f_com.mibenix.ragemo.large.coins.pack":
							GameData.Instance.Coins += 25000;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("Coins", 25000, true);
							}
							break;
						case "com.mibenix.ragemo.large.milk.pack":
						case "f_com.mibenix.ragemo.large.milk.pack":
							GameData.Instance.Potions += 100;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("Potions", 100, true);
							}
							break;            
						case "ultra_pack":
						case "f_ultra_pack":
                            GameData.Instance.Mode2X = true;
                            doubleUpCoins.interactable = false;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("double up coins", 1, true);
							}
							break;
						case "mega_pack_combo":
						case "f_mega_pack_combo":
							GameData.Instance.Coins += 75000;
							if (PurchaseFinished != null)
							{
								PurchaseFinished.Invoke("Coins", 75000, true);
							}
							break;
						default:
							break;
					}
				}
				else
				{
                    ConsoleApp.Log("product purchased Fail");

					if (PurchaseFinished != null)
					{
						PurchaseFinished.Invoke(string.Empty, 0, false);
					}
				}
			}
			else
			{
				if (PurchaseFinished != null)
				{
					PurchaseFinished.Invoke(string.Empty, 0, false);
				}
			}
		}
		else
		{
			if (PurchaseFinished != null)
			{
				PurchaseFinished.Invoke(string.Empty, 0, false);
			}
		}
	}

	/// <summary>
	/// Mirrors OnEnable one subscription at a time; any handler added there must be removed here.
	/// </summary>
	private void OnDisable()
	{
		VoxelBusters.NativePlugins.Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
		VoxelBusters.NativePlugins.Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;

		PurchaseSlot.PurchaseBegine -= OnInAppPurchaseBegineHandler;
	}
}
