/*
 * Checks the rules of the stored data by starting the game through Play with SQL statements that
 * shape the saved tables, then reading the results back from GameData, BonusDaysData and
 * Play.Query. The settings test restarts the same Play, so its assertions after the restart read
 * values that had to survive a new start. The streak and notification tests pass false as Play's
 * second argument and call BonusDaysData.Instance.Initialize themselves, so the order there is
 * setup, then Initialize, then the calls under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the saved data that the jobs rest on: the wallet, the daily streak, the notification
/// rewards, and the game's log.
/// </summary>
public class DataRuleTests
{
    /// <summary>
    /// Prefixed to setups that need world 1's tutorial marked as done; the new-player test in
    /// JobTests shows this same value stored once the story ends.
    /// </summary>
    const string PastTutorial = "UPDATE GameSettings SET tutorial_world_1 = 'True';";

    [Fact]
    public void Settings_changed_in_the_popup_and_the_wallet_are_stored_and_applied_on_the_next_start()
    {
        using (Play play = new Play(Play.Level2()))
        {
            play.Do("click Node2", "click PauseButton", "wait 1.5", "click Settings", "wait 0.5", "click Music");
            Assert.Contains("music: music_normal_2 (muted)", play.Do("look"));
            play.Do("click SoundEffects", "click CloseSettings", "wait 0.5");
            Assert.Null(Play.Shown("SettingsUI"));
            Assert.NotNull(Play.Shown("PauseUI"));
            // The wallet starts at 400, so adding 100 here must read back as 500 after the
            // restart.
            GameData.Instance.Coins += 100;
            GameData.Instance.Mode2X = true;

            play.Restart();
            play.Do("wait 0.1");

            Assert.Equal(500, GameData.Instance.Coins);
            Assert.Equal("False", Play.Query("select music from GameSettings"));
            Assert.Equal("False", Play.Query("select sfx from GameSettings"));
            Assert.False(GameData.Instance.IsAdsAvailable);
            Assert.Contains("music: music_menu (muted), pitch 1\neffects: none (muted)", play.Do("look"));
        }
    }

    /// <summary>
    /// 36363635 is one below the bound and is kept; 36363636 is at the bound and is replaced by
    /// 400, both in memory and in the GameSettings row.
    /// </summary>
    [Theory]
    [InlineData(36363636, 400)]
    [InlineData(36363635, 36363635)]
    public void A_stored_coin_count_from_36363636_up_is_reset_to_400_and_saved(int stored, int expected)
    {
        using (new Play(PastTutorial + "UPDATE GameSettings SET coins = " + stored))
        {
            Assert.Equal(expected, GameData.Instance.Coins);
            Assert.Equal(expected.ToString(), Play.Query("select coins from GameSettings"));
        }
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(-1, 3)]
    [InlineData(-4, 1)]
    public void The_streak_grows_after_one_day_restarts_after_a_longer_gap_and_waits_on_the_same_day(int lastPlayed, int streak)
    {
        // The offset sets both stored dates: 0 is today, -1 yesterday, -4 four days back. With a
        // stored streak of 2, yesterday gives 3, four days back starts again at 1, and today
        // raises no BonusDay, so raised stays 0.
        string day = DateTime.Now.AddDays(lastPlayed).ToString("yyyy-MM-dd");
        using (new Play("UPDATE BonusData SET successive_played_days = 2, last_played = '" + day + "', last_notification = '" + day + " 08:00:00'", false))
        {
            int raised = 0;
            BonusDaysData.BonusDay += (days, rewards) => raised = days;

            // With a filled-in BonusData row Initialize is expected to return false, unlike the
            // empty setup in the next test.
            Assert.False(BonusDaysData.Instance.Initialize());

            Assert.Equal(streak, raised);
            // last_played is rewritten only when the day has changed: the same-day case keeps the
            // stored date, the others store today.
            Assert.Equal(streak == 0 ? day : DateTime.Now.ToString("yyyy-MM-dd"), Play.Query("select last_played from BonusData"));
        }
    }

    [Fact]
    public void Notification_rewards_roll_from_the_level_data_and_the_next_one_is_due_after_the_wait()
    {
        using (new Play(null, false))
        {
            BonusDaysData bonus = BonusDaysData.Instance;
            Assert.True(bonus.Initialize());
            // CanStartTimer answers true once and false on the call right after.
            Assert.True(bonus.CanStartTimer());
            Assert.False(bonus.CanStartTimer());

            Assert.Single(bonus.GetNotificationRewards());

            bonus.UpdateNotificationDates();
            // The next notification is due 10800 seconds, three hours, after the last one, and
            // last_notification is stored in the yyyy-MM-dd HH:mm:ss form.
            Assert.Equal(bonus.LastNotificationDateTime.AddSeconds(10800), bonus.NextNotificationTime);
            Assert.Equal(bonus.LastNotificationDateTime.ToString("yyyy-MM-dd HH:mm:ss"), Play.Query("select last_notification from BonusData"));

            // At user level 99 GetNotificationRewards is expected to return null instead of a
            // dictionary.
            GameData.Instance.UserLevel = 99;
            Assert.Null(bonus.GetNotificationRewards());
        }
    }

    [Fact]
    public void A_roll_picks_any_entry_of_a_reward_group_the_last_one_too()
    {
        using (new Play(null, false))
        {
            BonusDaysData.Instance.Initialize();
            HashSet<string> rolled = new HashSet<string>();
            for (int i = 0; i < 20; i++)
            {
                foreach (KeyValuePair<string, int> reward in BonusDaysData.Instance.GetNotificationRewards())
                {
                    rolled.Add(reward.Key);
                    // Each Coins amount must lie in 50 to 99 and each Potion amount must be
                    // exactly 1.
                    Assert.InRange(reward.Value, reward.Key == "Coins" ? 50 : 1, reward.Key == "Coins" ? 99 : 1);
                }
            }
            // The set must hold both keys, so a roll that never reaches the group's last entry
            // fails here.
            Assert.Equal(new HashSet<string> { "Coins", "Potion" }, rolled);
        }
    }

    [Fact]
    public void The_games_log_lines_reach_standard_output()
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // Console.Out is swapped before Play is created so the log written during startup is
        // captured; the finally restores it even if Play throws, and the assertion runs only after
        // the restore.
        Console.SetOut(output);
        try
        {
            using (Play play = new Play(PastTutorial))
            {
                play.Do("wait 0.1");
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("first day: " + DateTime.Now.ToString("yyyy-MM-dd"), output.ToString());
    }
}
