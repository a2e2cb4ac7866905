/*
 * Plays each job of the game through its scenes as a player would. Every test builds a Play with
 * SQL that sets the stored data, mostly level 2 through Play.Level2 with enemy rows, then drives
 * it with Play.Do commands such as click, tap and wait, and with TapOn and Until. Results are read
 * from the screen through Play.Shown and Play.Text, from the stored tables through Play.Query,
 * from GameData, and from the scene description the look command returns. The order and length of
 * the waits decide which popup or animation is up when an assertion runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, played through the example's scenes as a player would.
/// </summary>
public class JobTests
{
    /// <summary>
    /// A single enemy row for Play.Level2; other tests pass copies of it with changed numbers, or
    /// add a second row.
    /// </summary>
    const string OneWalker = "1, 'Walker', 1, 0, 0, 0, 'False'";

    [Fact]
    public void A_new_day_shows_the_daily_bonus_and_claim_credits_its_rewards()
    {
        // With a stored streak of 2 and last play yesterday, the new day must show as Day 3.
        string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
        using (Play play = new Play(Play.Level2() + "UPDATE BonusData SET successive_played_days = 2, last_played = '" + yesterday + "', last_notification = '" + yesterday + " 08:00:00'"))
        {
            Dictionary<string, int> rolled = null;
            // The handler is attached before the first wait so it keeps the rewards rolled when
            // the bonus comes up.
            BonusDaysData.BonusDay += (days, rewards) => rolled = rewards;
            play.Do("wait 1.5");
            Assert.Equal("Day 3", Play.Text("Day"));

            play.Do("click Claim", "wait 8");

            // GetValueOrDefault gives 0 for a reward that was not rolled, so each total holds
            // whichever three rewards came up: for example 30 Coins and no Potion give 430 coins
            // and 3 potions.
            Assert.Equal(3, rolled.Count);
            Assert.Equal(400 + rolled.GetValueOrDefault("Coins"), GameData.Instance.Coins);
            Assert.Equal(3 + rolled.GetValueOrDefault("Potion"), GameData.Instance.Potions);
            Assert.Equal(GameData.Instance.Coins.ToString(), Play.Query("select coins from GameSettings"));
            Assert.Equal((3 + rolled.GetValueOrDefault("Kamikaze Bee")).ToString(), Play.Query("select counts from Weapons where name = 'Kamikaze Bee'"));
            Assert.Null(Play.Shown("DailyBonusUI"));
        }
    }

    [Fact]
    public void A_new_player_sees_the_story_chapters_then_level_1_starts()
    {
        using (Play play = new Play())
        {
            // Waits add up: at 0.6 only the first chapter is up, at 4.2 the story text is filled
            // in, and at 8.2 level 1 has started with the tutorial stored as done.
            play.Do("wait 0.6");
            Assert.NotNull(Play.Shown("Chapter1"));
            Assert.Null(Play.Shown("Chapter2"));

            play.Do("wait 3.6");
            Assert.NotEqual(string.Empty, Play.Text("StoryText"));

            play.Do("wait 4");
            Assert.Equal("Level 1", Play.Text("LevelText"));
            Assert.Equal("True", Play.Query("select tutorial_world_1 from GameSettings"));
            // CHAPTER_END is a non-public static field of Story, read through reflection; it is
            // expected to be null once the story is over.
            Assert.Null(typeof(Story).GetField("CHAPTER_END", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
        }
    }

    [Fact]
    public void The_map_shows_locks_and_stars_and_an_open_node_starts_its_level()
    {
        using (Play play = new Play(Play.Level2(OneWalker)))
        {
            play.Do("wait 0.1");
            // Level 1 shows one star, level 2 shows Drum as its weapon icon, and level 3's button
            // cannot be clicked.
            Assert.NotNull(Play.Shown("Node1Star1On"));
            Assert.Null(Play.Shown("Node1Star2On"));
            Assert.Equal("Drum", Play.Shown("Node2Weapon").GetComponent<Image>().sprite.name);
            Assert.False(Play.Shown("Node3").GetComponent<Button>().interactable);

            // Clicking Node1 leaves the map up, while clicking Node2 leaves the map and opens
            // level 2.
            play.Do("click Node1");
            Assert.NotNull(Play.Shown("Node1"));

            play.Do("click Node2");
            Assert.Null(Play.Shown("Node1"));
            Assert.Equal("Level 2", Play.Text("LevelText"));
        }
    }

    [Fact]
    public void A_round_starts_with_the_hud_the_main_character_and_the_front_animation()
    {
        using (Play play = new Play(Play.Level2(OneWalker)))
        {
            play.Do("click Node2", "wait 0.1");

            // selectedLevel is static on RootUI and holds the level picked on the map; the round
            // starts with 100 health, 3 Drums and the main character in Front's Normal state.
            Assert.Equal(2, RootUI.selectedLevel);
            Assert.Equal("100", Play.Text("PlayerHealth"));
            Assert.Equal("3", Play.Text("Drum count"));
            Assert.Contains("Front <Normal>", play.Do("look"));
        }
    }

    [Fact]
    public void Enemies_walk_to_the_house_and_hurt_the_main_character()
    {
        using (Play play = new Play(Play.Level2(OneWalker)))
        {
            play.Do("click Node2", "wait 2");
            // After 2 seconds the walker is present; one more second must lower its x.
            float x = Play.Shown("Walker").transform.position.x;
            play.Do("wait 1");
            Assert.True(Play.Shown("Walker").transform.position.x < x);

            play.Do("wait 14");
            // 14 seconds later it stands at x of about -4, compared to one decimal place, and the
            // main character has lost health.
            Assert.Equal(-4f, Play.Shown("Walker").transform.position.x, 1);
            Assert.True(int.Parse(Play.Text("PlayerHealth")) < 100);
        }
    }

    [Fact]
    public void The_final_wave_banner_shows_before_the_last_wave_and_closes_by_itself()
    {
        using (Play play = new Play(Play.Level2(OneWalker, "2, 'Walker', 1, 0, 0, 0, 'False'")))
        {
            play.Do("click Node2", "wait 3");
            // No banner during the first wave at 3 seconds; killing the first walker with the
            // Elephant brings on the second, last row, and Until polls up to 5 seconds for the
            // banner in its Apprear state.
            Assert.Null(Play.Shown("FinalWave"));

            play.Do("click Elephant");
            play.TapOn("Walker");
            Assert.True(play.Until(() => Play.Shown("FinalWave") != null, 5));
            Assert.Contains("FinalWave \"FINAL WAVE\" <Apprear>", play.Do("look"));

            // 4.5 seconds later the banner has closed with no click.
            play.Do("wait 4.5");
            Assert.Null(Play.Shown("FinalWave"));
        }
    }

    [Theory]
    [InlineData("Kamikaze Bee")]
    [InlineData("Moltov")]
    [InlineData("Drum")]
    [InlineData("Elephant")]
    public void A_weapon_dropped_on_an_enemy_hurts_it_and_one_fewer_is_left(string weapon)
    {
        // Each weapon starts with 3 in stock, as the round-start test shows, so one drop must
        // leave 2 on the HUD and in the Weapons table; the walker's health, read from
        // WalkerHealth, must end below 120.
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 100, 0, 0, 'False'")))
        {
            play.Do("click Node2", "wait 3", "click " + weapon);
            play.TapOn("Walker");
            play.Do("wait 4");

            Assert.True(int.Parse(Play.Text("WalkerHealth")) < 120);
            Assert.Equal("2", Play.Text(weapon + " count"));
            Assert.Equal("2", Play.Query("select counts from Weapons where name = '" + weapon + "'"));
        }
    }

    [Fact]
    public void A_penguin_slows_the_enemies_and_the_music_until_it_rolls_away()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 100, 0, 0, 'False'")))
        {
            // The Penguin is dropped at -3, -1.5; 1.1 seconds later the music pitch is 0.5, the
            // freeze particles show, and the walker covers about 0.5 in one second.
            play.Do("click Node2", "wait 3", "click Penguin", "tap -3 -1.5", "wait 1.1");
            Assert.Contains("pitch 0.5", play.Do("look"));
            Assert.NotNull(Play.Shown("FreezeParticles"));
            float x = Play.Shown("Walker").transform.position.x;
            play.Do("wait 1");
            Assert.Equal(0.5f, x - Play.Shown("Walker").transform.position.x, 1);

            // After 4 more seconds no Penguin object is found and the pitch is back to 1.
            play.Do("wait 4");
            Assert.Null(Play.Find<Penguin>());
            Assert.Contains("pitch 1", play.Do("look"));
        }
    }

    [Fact]
    public void A_killed_enemy_drops_its_loot_and_a_tap_collects_it()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 0, 1, 50, 'False'", "2, 'Walker', 1, 0, 0, 0, 'False'")))
        {
            play.Do("click Node2", "wait 3", "click Elephant");
            play.TapOn("Walker");
            play.Do("wait 0.6");

            play.TapOn("Crate(Clone)");

            // The crate's 50 coins on top of the starting 400 make 450, shown on the HUD and
            // stored in GameSettings.
            Assert.Equal("50", Play.Text("Message(Clone)"));
            Assert.Equal("450", Play.Text("Coins"));
            Assert.Equal("450", Play.Query("select coins from GameSettings"));
        }
    }

    [Fact]
    public void At_zero_health_the_continue_popup_revives_for_a_potion()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 3, 0, 0, 0, 'False'")))
        {
            play.Do("click Node2");
            // With this enemy row the health runs out; Until waits up to 60 seconds for the
            // continue popup.
            Assert.True(play.Until(() => Play.Shown("ContinueUI") != null, 60));
            play.Do("wait 0.5");
            Assert.Equal("1", Play.Text("BuyCost"));

            // A revive costs 1 potion, taking the stock from 3 to 2 and health back to 100.
            play.Do("click Buy");

            Assert.Equal(2, GameData.Instance.Potions);
            Assert.Equal("100", Play.Text("PlayerHealth"));
            play.Do("wait 0.5");
            Assert.Null(Play.Shown("ContinueUI"));
        }
    }

    [Fact]
    public void When_the_countdown_runs_out_the_lose_popup_opens_and_nothing_is_stored()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 3, 0, 0, 0, 'False'")))
        {
            play.Do("click Node2");
            Assert.True(play.Until(() => Play.Shown("ContinueUI") != null, 60));
            // 6.5 seconds after the continue popup with no answer, the lose popup is up; the loss
            // leaves level 2 not cleared, level 3 locked and the user level at 2.
            play.Do("wait 6.5");

            Assert.NotNull(Play.Shown("GameLoseUI"));
            Assert.NotNull(Play.Shown("LosePlayAgain"));
            Assert.Contains("music: music_game_over", play.Do("look"));
            Assert.Equal("False", Play.Query("select cleared from Levels where id = 2"));
            Assert.Equal("True", Play.Query("select locked from Levels where id = 3"));
            Assert.Equal(2, GameData.Instance.UserLevel);

            play.Do("click LoseMap", "wait 2");
            Assert.NotNull(Play.Shown("Node2"));
        }
    }

    [Fact]
    public void A_won_round_stores_the_clear_opens_the_next_level_and_the_ad_doubles_the_coins()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 0, 1, 50, 'False'")))
        {
            // One Kamikaze Bee kills the only walker and tapping its crate collects 50 coins, so
            // the win popup shows 50 and all three stars.
            play.Do("click Node2", "wait 3", "click Kamikaze Bee");
            play.TapOn("Walker");
            play.Do("wait 0.1");
            play.TapOn("Crate(Clone)");
            Assert.True(play.Until(() => Play.Shown("GameWinUI") != null, 5));
            Assert.Equal("50", Play.Text("WinCoins"));
            Assert.NotNull(Play.Shown("WinStar3On"));

            Assert.Equal("True", Play.Query("select cleared from Levels where id = 2"));
            Assert.Equal("3", Play.Query("select stars from Levels where id = 2"));
            Assert.Equal("False", Play.Query("select locked from Levels where id = 3"));
            Assert.Equal("3", Play.Query("select userLevel from GameSettings"));

            // DoubleUp adds the round's 50 coins once more: 400 + 50 + 50 = 500.
            play.Do("wait 0.5", "click DoubleUp", "wait 4");
            Assert.Equal(500, GameData.Instance.Coins);

            play.Do("click WinNext", "wait 1");
            Assert.Equal("Level 3", Play.Text("LevelText"));
        }
    }

    [Fact]
    public void Pause_halts_the_round_and_resume_goes_on()
    {
        using (Play play = new Play(Play.Level2(OneWalker)))
        {
            // The pause popup is checked 1.5 seconds after the click; the walker's x is compared
            // exactly, so it must not move at all while paused.
            play.Do("click Node2", "wait 3", "click PauseButton", "wait 1.5");
            Assert.NotNull(Play.Shown("PauseUI"));
            float x = Play.Shown("Walker").transform.position.x;
            play.Do("wait 2");
            Assert.Equal(x, Play.Shown("Walker").transform.position.x);

            play.Do("click Resume", "wait 2");
            Assert.Null(Play.Shown("PauseUI"));
            Assert.True(Play.Shown("Walker").transform.position.x < x);
        }
    }

    [Fact]
    public void The_shop_opens_from_the_map_and_for_a_continue_short_of_potions_and_its_store_answers_unpaid()
    {
        // Potions are set to 0 so that Buy in the continue popup, later in this test, is expected
        // to open the shop instead of reviving.
        using (Play play = new Play(Play.Level2("1, 'Walker', 3, 0, 0, 0, 'False'") + "UPDATE GameSettings SET potions = 0;"))
        {
            play.Do("wait 0.1", "click Shop", "wait 0.5");
            Assert.Equal("0.99", Play.Text("Slot1Cost"));
            Assert.Equal("2500", Play.Text("Slot1Quantity"));
            Assert.Equal("10", Play.Text("Slot5Quantity"));

            // No purchase completes: after clicking Slot1 the stored coins stay at 400 and the 2X
            // mode stays off.
            play.Do("click Slot1", "click DoubleUpCoins", "wait 0.5");
            Assert.Equal("400", Play.Query("select coins from GameSettings"));
            Assert.False(GameData.Instance.Mode2X);

            play.Do("click CloseShop", "wait 0.5");
            Assert.Null(Play.Shown("ShopPanel"));
            Assert.NotNull(Play.Shown("Node2"));

            play.Do("click Node2");
            Assert.True(play.Until(() => Play.Shown("ContinueUI") != null, 60));
            // The shop opens over the continue popup, which stays up; after the shop closes, the
            // countdown runs out into the lose popup.
            play.Do("wait 0.5", "click Buy", "wait 0.5", "click Slot1", "wait 0.5");
            Assert.Equal("400", Play.Query("select coins from GameSettings"));
            Assert.NotNull(Play.Shown("ContinueUI"));

            play.Do("click CloseShop", "wait 6");
            Assert.Null(Play.Shown("ShopPanel"));
            Assert.NotNull(Play.Shown("GameLoseUI"));
        }
    }

    [Fact]
    public void Removing_an_equipped_card_frees_its_slot_but_the_shotgun_stays()
    {
        using (Play play = new Play(Play.Level2()))
        {
            play.Do("wait 0.1");
            // The BACKUP slot holds item 11 at start; removing the Drum sets it to -1, while
            // removing the shotgun in PRIMARY, item 1, leaves it and its button in place.
            Assert.Equal(11, GameData.Instance.shopSelectedItems[(int)TapDefenseConstants.WEAPON_PICKS.BACKUP]);

            play.Do("click RemoveDrum", "click RemoveShotgun");

            Assert.Equal(-1, GameData.Instance.shopSelectedItems[(int)TapDefenseConstants.WEAPON_PICKS.BACKUP]);
            Assert.Equal(1, GameData.Instance.shopSelectedItems[(int)TapDefenseConstants.WEAPON_PICKS.PRIMARY]);
            Assert.Null(Play.Shown("RemoveDrum"));
            Assert.NotNull(Play.Shown("RemoveShotgun"));
        }
    }

    [Fact]
    public void Finding_a_helper_shows_its_card_while_the_round_waits_and_stores_it()
    {
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 0, 9, 1, 'False'", "2, 'Walker', 1, 0, 0, 0, 'False'")))
        {
            play.Do("click Node2", "wait 3", "click Elephant");
            play.TapOn("Walker");
            play.Do("wait 0.6");
            play.TapOn("Crate(Clone)");

            // With this first row the crate holds the Chicken card: look shows the card animation,
            // the NPC row is stored unlocked, and 1.2 seconds later the card handler is gone.
            Assert.Contains("CardFound <Chicken>", play.Do("look"));
            Assert.Equal("True", Play.Query("select unlocked from NPC where name = 'Chicken'"));

            play.Do("wait 1.2");
            Assert.Null(Play.Shown("CardFoundHandler"));
        }
    }

    [Fact]
    public void The_tutorial_points_at_the_next_level_on_the_map_at_the_first_crate_and_at_the_win_popups_next_button()
    {
        // Step 5 is stored as not completed so the crate hint shows again in this round.
        using (Play play = new Play(Play.Level2("1, 'Walker', 1, 0, 1, 50, 'False'", "2, 'Walker', 1, 0, 0, 0, 'False'") + "UPDATE Tutorial SET completed = 'False' WHERE step = 5;"))
        {
            play.Do("wait 0.1");
            // The palm sits on Node2, and clicking Node1 must not remove it.
            Assert.Equal(Play.Shown("Node2").transform.position, Play.Shown("PalmLevelSelection").transform.position);
            play.Do("click Node1");
            Assert.NotNull(Play.Shown("PalmLevelSelection"));

            play.Do("click Node2", "wait 3", "click Elephant");
            // Picking a weapon is expected to store step 7 as completed.
            Assert.Equal("true", Play.Query("select completed from Tutorial where step = 7"));
            play.TapOn("Walker");
            play.Do("wait 1.8");
            Assert.Equal("Tap the crate to collect", Play.Text("TutorialStep5Text"));

            play.TapOn("Crate(Clone)");

            // Tapping the crate closes the step 5 hint and stores it as completed.
            Assert.Null(Play.Shown("TutorialStep5"));
            Assert.Equal("true", Play.Query("select completed from Tutorial where step = 5"));

            // The second row's walker must appear within 3 seconds before the Kamikaze Bee is
            // dropped on it.
            Assert.True(play.Until(() => Play.Shown("Walker") != null, 3));
            play.Do("click Kamikaze Bee");
            play.TapOn("Walker");
            Assert.True(play.Until(() => Play.Shown("GameWinUI") != null, 5));
            play.Do("wait 0.5");
            Assert.Equal(Play.Shown("WinNext").transform.position, Play.Shown("PalmGameWin").transform.position);

            // Going to the map closes the palm on the win popup and stores step 8; the map then
            // shows Node3 with no palm.
            play.Do("click WinMap", "wait 1");
            Assert.Null(Play.Shown("PalmGameWin"));
            Assert.Equal("true", Play.Query("select completed from Tutorial where step = 8"));
            Assert.NotNull(Play.Shown("Node3"));
            Assert.Null(Play.Shown("PalmLevelSelection"));
        }
    }

    [Fact]
    public void The_music_follows_the_screen_and_buttons_sound_a_tap()
    {
        using (Play play = new Play(Play.Level2(OneWalker)))
        {
            play.Do("wait 0.1");
            // The music follows the screen: music_menu on the map, music_normal_2 in the round.
            Assert.Contains("music: music_menu", play.Do("look"));

            play.Do("click Node2");
            Assert.Contains("music: music_normal_2", play.Do("look"));

            play.Do("click PauseButton", "wait 1", "click Resume", "wait 1.5");
            // After the pause and resume clicks, the last one-shot clip played by the SFX
            // AudioSource must be the tap sound.
            Assert.Equal("tap", SFXManager.Instance.GetComponent<AudioSource>().lastOneShot.name);
        }
    }
}
