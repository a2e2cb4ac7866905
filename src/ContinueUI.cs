/*
 * Offers the player a timed chance to continue after a MainChar raises GamePotion. The popup shows
 * a potion cost and drains a meter over five seconds. If nothing is chosen, it reports a refusal
 * to the character and hides. The character can continue by spending potions, by watching a
 * rewarded ad once, or through the mini shop raised by ShowMiniShop when potions run short. Store
 * purchases begun from purchase slots go through the native billing binding, and the finished
 * transaction is matched against the product id remembered at the start. That transaction credits
 * the reward and raises PurchaseFinished, which this popup also handles to spend the continue cost
 * and resume the character.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using VoxelBusters.NativePlugins;

using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Signature for ShowMiniShop, which passes along the popup whose player lacked potions.
/// </summary>
public delegate void ContinueUIEvent(ContinueUI ui);
/// <summary>
/// Signature for PurchaseFinished: the item credited, the amount, and whether the purchase
/// succeeded. Every failure path sends an empty name, zero and false.
/// </summary>
public delegate void ContinueUIEvents(string itemName = null, int quantity = 0, bool success = false);

public class ContinueUI : PopupBase {

    [SerializeField] private Image meter;
    [SerializeField] private Button buyButton;
    [SerializeField] private Button watchButton;
    [SerializeField] private Text buyCost;

    [SerializeField] private MainChar mainChar;
    /// <summary>
    /// Potions needed for the current continue, set in ShowPopup from the character's attempt
    /// count.
    /// </summary>
    private int requiredPotion;
    [SerializeField] private AudioClip purchaseSound;

    /// <summary>
    /// Product id of the purchase in progress, kept so OnDidFinishTransaction knows which reward to
    /// credit. A second purchase begun before the first finishes overwrites it.
    /// </summary>
    private string currentPurchaseProductId;

    public static event ContinueUIEvent ShowMiniShop;
    public static event ContinueUIEvents PurchaseFinished;

    /// <summary>
    /// GamePotion and the button listeners follow the popup's own event lifetime, while the billing
    /// events follow OnEnable and OnDisable.
    /// </summary>
    protected override void InitializeEvents() {
        base.InitializeEvents();
        MainChar.GamePotion += this.ShowPopup;
        buyButton.onClick.AddListener(OnContinueHandler);
        watchButton.onClick.AddListener(this.OnWatchHandler);
    }

    /// <summary>
    /// Starts a native store purchase for the product picked in a purchase slot. The quantity
    /// argument is not used, and the result arrives later through OnDidFinishTransaction.
    /// </summary>
    private void OnInAppPurchaseBegineHandler(string productId, int quantity) {
        if (purchaseSound != null) SFXManager.Instance.PlaySound(purchaseSound);
        this.currentPurchaseProductId = productId;

        BillingProduct _product = NPBinding.Billing.GetStoreProduct(productId);

        NPBinding.Billing.BuyProduct(_product);
    }

    virtual protected void ShowPopup(MainChar mainChar) {
        this.mainChar = mainChar;
        // Each earlier continue adds two to the cost: AttemptCount 0 costs 1 potion, 1 costs 3,
        // and 2 costs 5.
        requiredPotion = (this.mainChar.AttemptCount * 2) + 1;
        // The cost is also stored as the label text, which the continue paths parse back to get
        // the amount to deduct.
        buyCost.text = "" + requiredPotion;
        // Refills the meter so Shown can start the five second drain from full.
        meter.fillAmount = 1;
        this.Show();
        watchButton.gameObject.SetActive(GameData.Instance.IsAdsAvailable);
        // The ad button shows only when ads are available and this character has not yet used its
        // ad continue.
        watchButton.gameObject.SetActive(GameData.Instance.IsAdsAvailable && !mainChar.AdsUsed);
    }

    /// <summary>
    /// Marks the ad continue as spent before the ad plays, so even a skipped ad removes the button
    /// next time. It also kills the meter so the timeout cannot fire while the ad runs.
    /// </summary>
    private void OnWatchHandler() {
        mainChar.AdsUsed = true;
        ShowOptions _options = new ShowOptions { resultCallback = this.OnWatchContinueHandler };
        Advertisement.Show("replay", _options);
        meter.DOKill();
    }

    /// <summary>
    /// Resumes the meter that was paused for the mini shop, so the countdown carries on toward the
    /// timeout.
    /// </summary>
    public void CloseWithoutContinue() {
        meter.DOPlay();
    }

    /// <summary>
    /// When potions are short, the meter is paused rather than killed so CloseWithoutContinue can
    /// resume it. Otherwise the cost is spent, the attempt count rises (so the next cost rises
    /// too), and the character is told to continue.
    /// </summary>
    private void OnContinueHandler() {
        if (requiredPotion > GameData.Instance.Potions) {
            meter.DOPause();
            if (ShowMiniShop != null) ShowMiniShop(this);
        } else {
            GameData.Instance.Potions -= int.Parse(buyCost.text);
            mainChar.AttemptCount++;
            Analytics.CustomEvent("potionUsed", new Dictionary<string, object>
                              {
                                { "from", "continueUI" },
                                { "level", RootUI.selectedLevel },
                                { "potions", GameData.Instance.Potions },
                                { "potionsUsed", int.Parse(buyCost.text) },
                                { "coins", GameData.Instance.Coins },
                                { "coinsEarned", 0 },
                                { "version", Application.version }
                            });
            // Killing the drain tween first keeps its completion callback from also reporting a
            // refusal after the continue.
            meter.DOKill();
            mainChar.HandlePosionResponse(true);
            Hide();
        }
    }

    /// <summary>
    /// Only a finished ad counts as a continue; a skipped or failed ad reports a refusal. The popup
    /// hides in both cases.
    /// </summary>
    private void OnWatchContinueHandler(ShowResult result) {
        meter.DOKill();
        if (result == ShowResult.Finished) {
            mainChar.HandlePosionResponse(true);
            Analytics.CustomEvent("AdWateched", new Dictionary<string, object>
                              {
                                { "from", "continueUI" },
                                { "level", RootUI.selectedLevel },
                                { "potions", GameData.Instance.Potions },
                                { "coins", GameData.Instance.Coins },
                                { "coinsEarned", 0 },
                                { "version", Application.version }
                            });
        } else {
            mainChar.HandlePosionResponse(false);
        }
        Hide();
    }

    /// <summary>
    /// Starts the countdown once the popup is fully shown: the meter drains from 1 to 0 over five
    /// seconds. Unless the tween is killed or paused first, the character then gets a refusal and
    /// the popup hides.
    /// </summary>
    protected override void Shown() {
        base.Shown();
        meter.DOFillAmount(0, 5).OnComplete(() => {
            mainChar.HandlePosionResponse(false);
            Hide();
        });
    }

    /// <summary>
    /// A purchase counts only when the transaction is not null, passed verification and is in the
    /// purchased state. Each of the other three paths raises PurchaseFinished with failure values.
    /// </summary>
    private void OnDidFinishTransaction(BillingTransaction _transaction) {
        if (_transaction != null) {
            if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS) {
                if (_transaction.TransactionState == eBillingTransactionState.PURCHASED) {
                    ConsoleApp.Log("product purchased success: " + this.currentPurchaseProductId);
                    // Each reward has a plain id and an f_-prefixed id that grant the same thing.
                    // An id matching no case credits nothing and raises no event.
                    switch (this.currentPurchaseProductId) {
                        case "com.mibenix.ragemo.small_coins_pack_1000":
                        case "f_com.mibenix.ragemo.small_coins_pack_1000":
                            GameData.Instance.Coins += 2000;
                            if (PurchaseFinished != null) PurchaseFinished("Coins", 2000, true);
                            break;
                        case "com.mibenix.ragemo.small.milk.pack":
                        case "f_com.mibenix.ragemo.small.milk.pack":
                            GameData.Instance.Potions += 10;
                            if (PurchaseFinished != null) PurchaseFinished("Potions", 10, true);
                            break;
                        case "com.mibenix.ragemo.medium_coins_5000":
                        case "f_com.mibenix.ragemo.medium_coins_5000":
                            GameData.Instance.Coins += 5000;
                            if (PurchaseFinished != null) PurchaseFinished("Coins", 5000, true);
                            break;
                        case "com.mibenix.ragemo.large.medium.pack":
                        case "f_com.mibenix.ragemo.large.medium.pack":
                            GameData.Instance.Potions += 25;
                            if (PurchaseFinished != null) PurchaseFinished("Potions", 25, true);
                            break;
                        case "com.mibenix.ragemo.large.coins.pack":
                        case "f_com.mibenix.ragemo.large.coins.pack":
                            GameData.Instance.Coins += 20000;
                            if (PurchaseFinished != null) PurchaseFinished("Coins", 20000, true);
                            break;
                        case "com.mibenix.ragemo.large.milk.pack":
                        case "f_com.mibenix.ragemo.large.milk.pack":
                            GameData.Instance.Potions += 100;
                            if (PurchaseFinished != null) PurchaseFinished("Potions", 100, true);
                            break;
                        case "ultra_pack":
                        case "f_ultra_pack":
                            // This product sets a flag instead of adding a count, and is reported
                            // with a quantity of one.
                            GameData.Instance.Mode2X = true;
                            if (PurchaseFinished != null) PurchaseFinished("double up coins", 1, true);
                            break;
                        case "mega_pack_combo":
                        case "f_mega_pack_combo":
                            GameData.Instance.Coins += 75000;
                            if (PurchaseFinished != null) PurchaseFinished("Coins", 75000, true);
                            break;
                        default:
                            break;
                    }
                } else {
                    ConsoleApp.Log("product purchased Fail");
                    if (PurchaseFinished != null) PurchaseFinished(string.Empty, 0, false);
                }
            } else {
                if (PurchaseFinished != null) PurchaseFinished(string.Empty, 0, false);
            }
        } else {
            if (PurchaseFinished != null) PurchaseFinished(string.Empty, 0, false);
        }
    }

    /// <summary>
    /// Purchase-slot, billing and PurchaseFinished handlers are attached only while the object is
    /// enabled, and OnDisable removes them again.
    /// </summary>
    private void OnEnable() {
        PurchaseSlot.PurchaseBegine += OnInAppPurchaseBegineHandler;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        PurchaseFinished += this.OnPurchaseFinishedHandler;
    }

    /// <summary>
    /// Runs for every PurchaseFinished event, whichever item was bought. On success it takes the
    /// same steps as a potion continue: it deducts the displayed cost, counts the attempt, logs it,
    /// resumes the character and hides.
    /// </summary>
    private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false) {
        if (success) {
            GameData.Instance.Potions -= int.Parse(buyCost.text);
            mainChar.AttemptCount++;
            Analytics.CustomEvent("potionUsed", new Dictionary<string, object>
                              {
                                { "from", "continueUI" },
                                { "level", RootUI.selectedLevel },
                                { "potions", GameData.Instance.Potions },
                                { "potionsUsed", int.Parse(buyCost.text) },
                                { "coins", GameData.Instance.Coins },
                                { "coinsEarned", 0 },
                                { "version", Application.version }
                            });
            meter.DOKill();
            mainChar.HandlePosionResponse(true);
            this.Hide();
        }
    }

    private void OnDisable() {
        PurchaseSlot.PurchaseBegine -= OnInAppPurchaseBegineHandler;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        PurchaseFinished -= this.OnPurchaseFinishedHandler;
    }

    /// <summary>
    /// Undoes the GamePotion and buy button subscriptions made in InitializeEvents.
    /// </summary>
    protected override void RemoveEvents() {
        base.RemoveEvents();
        MainChar.GamePotion -= this.ShowPopup;
        buyButton.onClick.RemoveListener(OnContinueHandler);
    }
}
