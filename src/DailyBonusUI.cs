/*
 * Shows the daily bonus popup when BonusDaysData raises BonusDay, labelling the previous, current
 * and next day and keeping the reward table it receives. Claim opens a briefcase and runs
 * StartRewards. That coroutine clones a hidden template for each reward, plays the reward's named
 * animation and credits it through SaveRewards. It then reveals one to three clones at fixed
 * positions with staggered sounds, logs an analytics event and hides. InitializeUI looks up any
 * unset scene references, and the popup state callbacks drive the banner's appear, static and
 * disappear animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Analytics;

public class DailyBonusUI : PopupBase
{
    /* Variables */

    [Header("Daily bonus related settings")]
    [SerializeField]
    protected DragonBones.Animation _bannerAnimator;
    [SerializeField]
    protected DragonBones.UnityArmatureComponent _bannerArmatureComponent;

    [SerializeField]
    protected DragonBones.Animation _briefCaseAnimator;
    [SerializeField]
    protected DragonBones.UnityArmatureComponent _briefCaseComponent;

    /// <summary>
    /// Labels for the previous, current and next day, in that order; ShowBonusHandler writes
    /// indexes 0 to 2.
    /// </summary>
    [SerializeField]
    private List<Text> textFields;
    [SerializeField]
    private Text earnMoreText;
    /// <summary>
    /// Hidden on day one, when there is no previous day to show.
    /// </summary>
    [SerializeField]
    private GameObject leftDisplay;
    [SerializeField]
    protected AudioClip boxOpenAudio;
    [SerializeField]
    protected AudioClip revelAudioFirst;
    [SerializeField]
    protected AudioClip revelAudioSecond;
    [SerializeField]
    protected AudioClip revelAudioThird;

    /// <summary>
    /// Inactive template that is cloned once per reward; only the clones are revealed.
    /// </summary>
    [SerializeField]
    protected RectTransform rewardsTransform;
    [SerializeField]
    protected Image rewardsFadeBg;
    [SerializeField]
    private Button crossButton;
    /// <summary>
    /// Maps reward name to quantity and is replaced on each BonusDay event. Each name also serves
    /// as an animation name and a SaveRewards case.
    /// </summary>
    [SerializeField]
    private Dictionary<string, int> rewardData;
    /// <summary>
    /// Optional object that is switched off when the reward is claimed.
    /// </summary>
    [SerializeField]
    private GameObject dummyBriefcase;

    protected override void InitializeEvents() {
        base.InitializeEvents();
        BonusDaysData.BonusDay += ShowBonusHandler;
    }

    /// <summary>
    /// Buttons are disabled before the coroutine starts, so a second tap cannot begin another
    /// reward run. Weapon data is parsed here, ahead of the weapon lookups in SaveRewards.
    /// </summary>
    public void Claim() {
        WeaponsManager.Instance.ParseData(); 
        SFXManager.Instance.PlaySoundTap();
        ActivateButtons(false);
        if (dummyBriefcase != null) {
            dummyBriefcase.SetActive(false);
        }
        StartCoroutine(StartRewards());
    }

    /// <summary>
    /// Fades the background in over 0.25 s, opens the briefcase, waits 0.5 s, and builds every
    /// reward clone hidden before any is revealed.
    /// </summary>
    IEnumerator StartRewards() {
        rewardsFadeBg.gameObject.SetActive(true);
        rewardsFadeBg.DOFade(0.75f, 0.25f);
        yield return new WaitForSeconds(0.25f);
        _briefCaseAnimator.Play("Briefcase_Open", 1);
        if (boxOpenAudio != null) {
            SFXManager.Instance.PlaySound(boxOpenAudio);
        }
        yield return new WaitForSeconds(0.5f);
        // Keys and values are read at the same index, so each pair comes from one entry.
        var count = rewardData.Keys.Count;
        var anims = new List<RectTransform>();
        Dictionary<string, object> analyticsDict = new Dictionary<string, object>();
        analyticsDict.Add("level", GameData.Instance.UserLevel);
        analyticsDict.Add("version", Application.version);
        for (int i = 0; i < count; i++) {
            var rewardItem = Instantiate(rewardsTransform.gameObject, rewardsTransform.parent);
            anims.Add(rewardItem.GetComponent<RectTransform>());
            rewardItem.SetActive(true);
            var key = rewardData.Keys.ElementAt(i);
            var value = rewardData.Values.ElementAt(i).ToString();
            var dragonCmp = rewardItem.GetComponentInChildren<DragonBones.UnityArmatureComponent>();
            var _animator = dragonCmp.armature.animation;
            // This reward name contains a space, but its animation name does not; every other name
            // is used as the animation name directly.
            if (key == "Kamikaze Bee") {
                _animator.Play("KamikazeBee", 1);
            } else {
                _animator.Play(key, 1);
            }
            SaveRewards(key, int.Parse(value));
            analyticsDict.Add(key, value);
            rewardItem.GetComponentInChildren<Text>().text = value;
            extraHidingPool.Add(rewardItem.transform);
            // Each clone stays hidden until the reveal step below switches it on.
            rewardItem.SetActive(false);
        }
        // A single reward rises to the centre, two sit at x -275 and 275, and three sit at -325,
        // centre and 325. Each clone scales up from zero over 0.5 s, with 0.5 s between reveals.
        // For any other count, the rewards are credited and logged but no clone is shown.
        if (anims.Count == 1) {
            var anim = anims[0];
            anim.gameObject.SetActive(true);
            anim.DOScale(Vector3.zero, 0);
            anim.DOLocalMoveY(80, 0.5f).SetEase(Ease.OutBack);
            anim.DOScale(Vector3.one, 0.5f);
            if (revelAudioFirst != null) SFXManager.Instance.PlaySound(revelAudioFirst);
        }
        if (anims.Count == 2) {
            var anim1 = anims[0];
            anim1.gameObject.SetActive(true);
            anim1.DOScale(Vector3.zero, 0);
            anim1.DOLocalMove(new Vector2(-275, 80), 0.5f).SetEase(Ease.OutBack);
            anim1.DOScale(Vector3.one, 0.5f);
            if (revelAudioFirst != null) SFXManager.Instance.PlaySound(revelAudioFirst);

            yield return new WaitForSeconds(0.5f);
            var anim2 = anims[1];
            anim2.gameObject.SetActive(true);
            anim2.DOScale(Vector3.zero, 0);
            anim2.DOLocalMove(new Vector2(275, 80), 0.5f).SetEase(Ease.OutBack);
            anim2.DOScale(Vector3.one, 0.5f);
            if (revelAudioSecond != null) SFXManager.Instance.PlaySound(revelAudioSecond);
        }
        if (anims.Count == 3) {
            var anim1 = anims[0];
            anim1.gameObject.SetActive(true);
            anim1.DOScale(Vector3.zero, 0);
            anim1.DOLocalMove(new Vector2(-325, 80), 0.5f).SetEase(Ease.OutBack);
            anim1.DOScale(Vector3.one, 0.5f);
            if (revelAudioFirst != null) SFXManager.Instance.PlaySound(revelAudioFirst);

            yield return new WaitForSeconds(0.5f);
            var anim2 = anims[1];
            anim2.gameObject.SetActive(true);
            anim2.DOScale(Vector3.zero, 0);
            anim2.DOLocalMoveY(80, 0.5f).SetEase(Ease.OutBack);
            anim2.DOScale(Vector3.one, 0.5f);
            if (revelAudioSecond != null) SFXManager.Instance.PlaySound(revelAudioSecond);

            yield return new WaitForSeconds(0.5f);
            var anim3 = anims[2];
            anim3.gameObject.SetActive(true);
            anim3.DOScale(Vector3.zero, 0);
            anim3.DOLocalMove(new Vector2(325, 80), 0.5f).SetEase(Ease.OutBack);
            anim3.DOScale(Vector3.one, 0.5f);
            if (revelAudioThird != null) SFXManager.Instance.PlaySound(revelAudioThird);
            yield return new WaitForSeconds(0.5f);
        }
        // The payload holds the user level, the app version, and one entry per reward name with
        // its quantity as text. The popup hides 2.5 s later.
        Analytics.CustomEvent("DLB", analyticsDict);
        yield return new WaitForSeconds(2.5f);
        Hide();
    }

    public override void Hide() {
        base.Hide();
    }

    /// <summary>
    /// Potions and coins go to GameData, and a weapon name adds to that weapon's count when the
    /// manager finds it. Any other name is only printed.
    /// </summary>
    public void SaveRewards(string giveAwayName, int quantity = 0) {

        Weapon item = null;
        switch (giveAwayName) {
            case "Potion":
                GameData.Instance.Potions += quantity;
                break;
            case "Coins":
                GameData.Instance.Coins += quantity;
                break;
            case "Shotgun":
            case "Mp5":
            case "M29":
            case "Moltov":
            case "Kamikaze Bee":
            case "Penguin":
            case "Elephant":
            case "Drum":
            case "Handgun":
            case "GrenadeLauncher":
            case "Sniper":
                {
                    item = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
                    if(item != null) item.Count += quantity;
                }
                break;
        }
        print("saving reward: " + giveAwayName + ", count: " + quantity);
    }

    protected override void UpdateDatabase() {
        base.UpdateDatabase();
        foreach (var reward in rewardData) {
        }
    }

    /// <summary>
    /// With days = 3, the labels read Day 2, Day 3 and Day 4, and the message reads Earn more than
    /// day 3. From day 7 on, the message changes to the grand prizes line.
    /// </summary>
    private void ShowBonusHandler(int days, Dictionary<string, int> rewardData) {
        this.rewardData = rewardData;
        print("successive days: " + days);
        foreach (var reward in rewardData) {
            ConsoleApp.Log("key = " + reward.Key + ", value: " + reward.Value);
        }
        this.Show();
        if (days == 1) {
            leftDisplay.SetActive(false);
        } else {
            leftDisplay.SetActive(true);
        }
        // On day one this label reads Day 0, but it sits inside the hidden left display.
        textFields[0].text = "Day " + (days - 1);
        textFields[1].text = "Day " + days;
        textFields[2].text = "Day " + (days + 1);

        if (days < 7){
            earnMoreText.text = "Earn more than day " + days;
        } else {
            earnMoreText.text = "Grand prizes every day";
        }
    }

    /// <summary>
    /// Each reference left empty in the inspector is found by child path. The briefcase animator is
    /// assigned only when the briefcase component itself was missing.
    /// </summary>
    protected override void InitializeUI(){
        base.InitializeUI();
        if (_bannerArmatureComponent == null) {
            _bannerArmatureComponent = this.transform.Find("Panel/Daily_Bonus1_Banner").GetComponent<DragonBones.UnityArmatureComponent>();
        }
        _bannerAnimator = _bannerArmatureComponent.armature.animation;
        if (rewardsFadeBg == null)
            rewardsFadeBg = transform.Find("FadeBg").GetComponent<Image>();
        if (rewardsTransform == null)
            rewardsTransform = rewardsFadeBg.transform.Find("rewards").GetComponent<RectTransform>();
        if (_briefCaseComponent == null){
            _briefCaseComponent = rewardsFadeBg.transform.Find("BriefCase").GetComponent<DragonBones.UnityArmatureComponent>();
            _briefCaseAnimator = _briefCaseComponent.armature.animation;
        }
        // The fade layer starts transparent and inactive, so StartRewards can fade it in to 0.75.
        rewardsFadeBg.DOFade(0, 0);
        rewardsFadeBg.gameObject.SetActive(false);
        rewardsTransform.gameObject.SetActive(false);
    }

    protected override void OnOpenStateStart(){
        base.OnOpenStateStart();
        _bannerAnimator.Play("Dailybonus_Banner_Appear");
    }

    protected override void OnStayStateStart(){
        base.OnStayStateStart();
        _bannerAnimator.Play("Dailybonus_Banner_Static");
    }

    protected override void OnClosingStateStart(){
        base.OnClosingStateStart();
        _bannerAnimator.Play("Dailybonus_Banner_Disappear", 1);
    }

    /// <summary>
    /// Drops the BonusDay subscription made in InitializeEvents.
    /// </summary>
    protected override void RemoveEvents() {
        base.RemoveEvents();
        BonusDaysData.BonusDay -= ShowBonusHandler;
    }
}
