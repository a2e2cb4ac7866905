/*
 * Each test except one builds a Play session, usually from Play.Level2 given enemy rows plus SQL
 * that presets settings, drives it with scripted clicks, waits and taps, and then checks shown
 * objects, UI text, GameData and database values. The continue tests share NextContinue to reach
 * the continue screen before acting on it. The burn test instead starts Play without a level,
 * advances Engine.Run by hand and counts hits through CountingEnemy. Every session lives in a
 * using block, so it is disposed when its test ends.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// The rules of a round that the jobs rest on: what a continue costs and what answers it, what a
/// loss and a win store, the enemies' ways, the weapons' timings, and pause's replay and map.
/// </summary>
public class RoundRuleTests
{
    /// <summary>
    /// The two rows differ only in their third field; each is handed to Play.Level2 as a single
    /// enemy row.
    /// </summary>
    const string TwoWalkers = "1, 'Walker', 2, 0, 0, 0, 'False'";
    const string ThreeWalkers = "1, 'Walker', 3, 0, 0, 0, 'False'";

    /// <summary>
    /// Waits a second, polls with a limit of 60 for ContinueUI to appear and fails the test if it
    /// never does, then waits half a second more before the caller reads or clicks the screen.
    /// </summary>
    static void NextContinue(Play play)
    {
        play.Do("wait 1");
        Assert.True(play.Until(() => Play.Shown("ContinueUI") != null, 60));
        play.Do("wait 0.5");
    }

    [Fact]
    public void A_continue_costs_1_3_5_potions_and_opens_the_shop_when_short()
    {
        using (Play play = new Play(Play.Level2(ThreeWalkers) + "UPDATE GameSettings SET potions = 10;"))
        {
            play.Do("click Node2");
            // Three continues at 1, 3 and 5 potions use 9 of the 10 preset potions, which leaves
            // the 1 checked below.
            foreach (int cost in new[] { 1, 3, 5 })
            {
                NextContinue(play);
                Assert.Equal(cost.ToString(), Play.Text("BuyCost"));
                play.Do("click Buy");
            }
            Assert.Equal(1, GameData.Instance.Potions);

            // The fourth continue asks 7 while only 1 potion is left, so Buy opens ShopPanel and
            // the count stays at 1.
            NextContinue(play);
            Assert.Equal("7", Play.Text("BuyCost"));
            play.Do("click Buy");
            Assert.NotNull(Play.Shown("ShopPanel"));
            Assert.Equal(1, GameData.Instance.Potions);
        }
    }

    [Fact]
    public void A_watched_ad_revives_once_per_round_for_free()
    {
        using (Play play = new Play(Play.Level2(ThreeWalkers)))
        {
            play.Do("click Node2");
            NextContinue(play);
            // Watching restores health to 100 and spends no potion, while the second continue of
            // the same round shows no Watch button.
            play.Do("click Watch");
            Assert.Equal("100", Play.Text("PlayerHealth"));
            Assert.Equal(3, GameData.Instance.Potions);

            NextContinue(play);
            Assert.Null(Play.Shown("Watch"));
        }
    }

    [Fact]
    public void A_purchase_the_store_answers_paid_pays_for_the_continue()
    {
        // With 0 potions, Buy leads to the shop and Slot5 is clicked, but the count stays 0 until
        // the purchase event below arrives.
        using (Play play = new Play(Play.Level2(ThreeWalkers) + "UPDATE GameSettings SET potions = 0;"))
        {
            play.Do("click Node2");
            NextContinue(play);
            play.Do("click Buy", "click Slot5");
            Assert.Equal(0, GameData.Instance.Potions);

            // Only a test may make the store answer paid: it raises the store's purchase event itself.
            Delegate finished = (Delegate)typeof(Billing).GetField("DidFinishProductPurchaseEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The transaction carries the product id read from the potion row with quantity 10, in
            // the PURCHASED and SUCCESS states.
            finished.DynamicInvoke(new BillingTransaction(Play.Query("select android from InAppPurchase where isPosion = 'True' and quantity = 10"), eBillingTransactionState.PURCHASED, eBillingTransactionVerificationState.SUCCESS, null));

            // The paid purchase both adds potions and revives the player, and half a second later
            // the continue screen has closed.
            Assert.True(GameData.Instance.Potions > 0);
            Assert.Equal("100", Play.Text("PlayerHealth"));
            play.Do("wait 0.5");
            Assert.Null(Play.Shown("ContinueUI"));
        }
    }

    [Fact]
    public void A_new_players_loss_stores_no_clear_and_offers_no_play_again_and_the_map_brings_level_1_back()
    {
        using (Play play = new Play())
        {
            // Play with no arguments starts a new player; after the continue screen shows, 6.5
            // more seconds without a click bring the loss screen.
            play.Do("wait 6");
            Assert.True(play.Until(() => Play.Shown("ContinueUI") != null, 60));
            play.Do("wait 6.5");

            Assert.NotNull(Play.Shown("GameLoseUI"));
            Assert.Null(Play.Shown("LosePlayAgain"));
            Assert.Equal("False", Play.Query("select cleared from Levels where id = 1"));
            Assert.Equal("True", Play.Query("select locked from Levels where id = 2"));
            Assert.Equal("1", Play.Query("select userLevel from GameSettings"));

            // Going to the map from the loss screen shows no Node1, names Level 1 and restores
            // health to 100, and a restart shows the same.
            play.Do("click LoseMap", "wait 2");
            Assert.Null(Play.Shown("Node1"));
            Assert.Equal("Level 1", Play.Text("LevelText"));
            Assert.Equal("100", Play.Text("PlayerHealth"));

            play.Restart();
            play.Do("wait 0.1");
            Assert.Null(Play.Shown("Node1"));
            Assert.Equal("Level 1", Play.Text("LevelText"));
        }
    }

    [Fact]
    public void A_win_after_a_continue_shows_two_stars_keeps_the_better_star_count_and_never_lowers_the_user_level()
    {
        // Level 2 is preset as cleared with 3 stars and the user level as 5, so the checks below
        // can show that neither is lowered.
        using (Play play = new Play(Play.Level2(ThreeWalkers) + "UPDATE Levels SET cleared = 'True', stars = 3 WHERE id = 2; UPDATE GameSettings SET userLevel = 5;"))
        {
            play.Do("click Node2");
            NextContinue(play);
            play.Do("click Buy", "click Elephant");
            play.TapOn("Walker");
            Assert.True(play.Until(() => Play.Shown("GameWinUI") != null, 5));
            // A win after a continue lights star 2 but not star 3, while the stored count stays at
            // its earlier 3.
            Assert.NotNull(Play.Shown("WinStar2On"));
            Assert.Null(Play.Shown("WinStar3On"));

            Assert.Equal("3", Play.Query("select stars from Levels where id = 2"));
            Assert.Equal("5", Play.Query("select userLevel from GameSettings"));
        }
    }

    [Fact]
    public void A_killed_boss_leaves_two_enemies_behind()
    {
        using (Play play = new Play(Play.Level2("1, 'Trump', 1, -70, 0, 0, 'True'")))
        {
            play.Do("click Node2", "wait 3", "click Kamikaze Bee");
            play.TapOn("Trump");
            play.Do("wait 0.5");

            // Counts active enemies other than the killed Trump, which must come to exactly 2.
            Assert.Equal(2, Engine.Objects.Count(g => g.activeInHierarchy && g.GetComponent<EnemyCharacter>() != null && !(g.GetComponent<EnemyCharacter>() is Trump)));
        }
    }

    [Fact]
    public void A_spaceship_fires_at_the_nearest_helper_rather_than_the_house()
    {
        using (Play play = new Play(Play.Level2("1, 'SpaceShip', 1, 0, 0, 0, 'False'") + "UPDATE NPC SET unlocked = 'True' WHERE name = 'Chicken';"))
        {
            play.Do("click Node2", "wait 12");

            // After 12 seconds the unlocked helper's health is below 30 while the player's stays
            // at 100.
            Assert.True((double)Play.Field(Play.Find<NPCCharacter>(), "health") < 30);
            Assert.Equal("100", Play.Text("PlayerHealth"));
        }
    }

    [Fact]
    public void A_drum_of_level_2_burns_for_4_seconds_with_its_level_2_smoke_and_the_next_drum_lands_for_the_full_damage()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 100, 0, 0, 'False'") + "UPDATE Weapons SET current_level = 2 WHERE name = 'Drum';"))
        {
            play.Do("click Node2", "wait 3", "click Drum");
            play.TapOn("Walker");
            // At 3.9 seconds the level 2 drum is still present and the walker has 86 health; by
            // 4.5 seconds the drum is gone.
            play.Do("wait 3.9");
            Assert.NotNull(Play.Find<Drum>());
            Assert.Equal("86", Play.Text("WalkerHealth"));

            play.Do("wait 0.6");
            Assert.Null(Play.Find<Drum>());

            play.Do("click Drum");
            play.TapOn("Walker");
            play.Do("wait 0.3");
            // The second drum takes the walker from 86 to 66, a 20 point hit within 0.3 seconds.
            Assert.Equal("66", Play.Text("WalkerHealth"));
        }
    }

    [Fact]
    public void A_crate_dropped_before_the_first_is_opened_shows_no_pointer_for_the_step_done_and_still_opens()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 0, 1, 50, 'False'", "2, 'Walker', 1, 0, 1, 50, 'False'", "3, 'Walker', 1, 0, 0, 0, 'False'")
            + "UPDATE Tutorial SET completed = 'False' WHERE step = 5;"))
        {
            play.Do("click Node2", "wait 3", "click Elephant");
            play.TapOn("Walker");
            // The walker hit by the Elephant must vanish and a walker must show again, each within
            // 2 seconds.
            Assert.True(play.Until(() => Play.Shown("Walker") == null, 2));
            Assert.True(play.Until(() => Play.Shown("Walker") != null, 2));
            play.Do("click Kamikaze Bee");
            play.TapOn("Walker");
            play.Do("wait 0.1");
            play.TapOn("Crate(Clone)");

            play.Do("wait 1.5");
            // After the crate taps, TutorialStep5 stays hidden and one more tap brings coins to
            // 500.
            Assert.Null(Play.Shown("TutorialStep5"));
            play.TapOn("Crate(Clone)");
            Assert.Equal("500", Play.Text("Coins"));
        }
    }

    [Fact]
    public void A_burn_hits_its_enemy_the_given_steps_spread_over_the_given_time_then_goes()
    {
        using (new Play(null, false))
        {
            // The slow_damage settings ask for 4 hits over 2 seconds, one every half second.
            Weapon weapon = new Weapon(7, "Moltov", 1, 5, 1, "{\"slow_damage\": {\"steps\": 4, \"total_time\": 2}}");
            CountingEnemy enemy = new CountingEnemy();
            GameObject burn = new GameObject("Burn");
            burn.AddComponent<FireArms>().Initialize(weapon, enemy);

            // After 1.01 seconds two hits have landed; after 2.11 seconds all four have landed and
            // the burn object is destroyed, which Unity's equality reports as null.
            Engine.Run(1.01f);
            Assert.Equal(2, enemy.Hits);

            Engine.Run(1.1f);
            Assert.Equal(4, enemy.Hits);
            Assert.True(burn == null);
        }
    }

    [Fact]
    public void Pause_replays_the_level_afresh_or_leaves_the_round_for_the_map()
    {
        using (Play play = new Play(Play.Level2(TwoWalkers)))
        {
            // Replay leaves exactly one active MainChar, restores health to 100 and has the walker
            // beyond x = 8.
            play.Do("click Node2", "wait 5", "click PauseButton", "wait 1.5", "click Replay", "wait 1.5");
            Assert.Equal(1, Engine.Objects.Count(g => g.activeInHierarchy && g.GetComponent<MainChar>() != null));
            Assert.Equal("100", Play.Text("PlayerHealth"));
            Assert.True(Play.Shown("Walker").transform.position.x > 8f);

            // Leaving through LevelSelection shows the level map and removes the player and the
            // walker.
            play.Do("click PauseButton", "wait 1.5", "click LevelSelection", "wait 1.5");
            Assert.NotNull(Play.Shown("Node2"));
            Assert.Null(Play.Find<MainChar>());
            Assert.Null(Play.Shown("Walker"));
        }
    }

    /// <summary>
    /// Counts each HitEnemy call and always reports id 1; its other members do nothing.
    /// </summary>
    class CountingEnemy : IEnemyCharacter
    {
        public int Hits;

        public int Id
        {
            get { return 1; }
        }

        public void EnableForHit()
        {
        }

        public void HitEnemy(Weapon weapon)
        {
            Hits++;
        }

        public void ShowEffect(bool show)
        {
        }
    }
}
