/*
 * ParseData clears the last round, groups the level's LevelEnemies rows by wave in ascending order
 * and starts SpawnWaves. The coroutine waits until no EnemyCharacter child is left and the game is
 * not paused, then one more second, then spawns each row's count of enemies as children, one a
 * second; FinalWave is raised just before the last wave. When the last wave is gone it calls Win
 * on the Player. The static Killed event drives the drops, and pause flags from three events hold
 * the spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void EnemyManagerEvent(bool generated);

/// <summary>
/// Spawns a level's enemies (LevelEnemies) wave by wave as its children, drops the give-away of
/// each killed enemy, and makes the Player win when the last wave is spawned and no enemy is left.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    public static event EnemyManagerEvent FinalWave;
    public static event EnemyManagerEvent BossGenerated;

    /// <summary>
    /// Set by the latest Awake; EnemyCharacter.Create reads sortingOrder through it.
    /// </summary>
    private static EnemyManager _instance;

    /// <summary>
    /// Reset to 0 per level and raised before each spawn, so the first enemy gets 1.
    /// </summary>
    public int sortingOrder;

    [SerializeField]
    private List<EnemyCharacter> enemyPrefabs;

    [SerializeField]
    private GiveAwayWeaponHolder giveAwayHolder;

    // In LevelEnemies.giveaway order (1-based): Coin, Health, Potions, Kamikaze Bee, Moltov, Drum,
    // Elephant, Penguin, Chicken, Beaver, Pig.
    [SerializeField]
    private List<GiveAwayWeapon> giveAwayItems;

    [SerializeField]
    private HudUI hudUI;

    /// <summary>
    /// Kept so ClearRound can stop the running coroutine.
    /// </summary>
    private IEnumerator spawning;
    private bool paused;

    public static EnemyManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
        EnemyCharacter.Killed += OnEnemyKilled;
        MainChar.GameWin += OnRoundEnded;
        MainChar.GameLose += OnRoundEnded;
        PauseUI.SHOW_MAIN_MENU += OnShowMainMenu;
        HudUI.GAME_PAUSED += OnGamePaused;
        PauseUI.GAME_UN_PAUSED += OnGameUnPaused;
        CardFoundHandler.GAME_PAUSED += OnCardFound;
    }

    /// <summary>
    /// Clears the last round and starts spawning this level's waves.
    /// </summary>
    public void ParseData(int level)
    {
        ClearRound();
        sortingOrder = 0;
        paused = false;

        // Waves are keyed by their number and sorted, so numbers 1 and 3 give two waves played in
        // that order; rows keep the query's order.
        var waves = new SortedDictionary<int, List<DataRow>>();
        var table = GameData.Instance.Database.ExecuteQuery(
            "select * from LevelEnemies where level = @p0 order by wave, rowid", level);
        foreach (var row in table.Rows)
        {
            var wave = Convert.ToInt32(row["wave"]);
            if (!waves.ContainsKey(wave))
            {
                waves[wave] = new List<DataRow>();
            }
            waves[wave].Add(row);
        }

        spawning = SpawnWaves(new List<List<DataRow>>(waves.Values));
        StartCoroutine(spawning);
    }

    private IEnumerator SpawnWaves(List<List<DataRow>> waves)
    {
        for (int i = 0; i < waves.Count; i++)
        {
            // Enemies are destroyed only when their death animation ends, so each wave, the first
            // included, also waits for the last death to finish.
            while (paused || EnemiesLeft() > 0)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1f);

            // Raised before the last wave's first enemy spawns.
            if (i == waves.Count - 1 && FinalWave != null)
            {
                FinalWave(true);
            }

            foreach (var row in waves[i])
            {
                var count = Convert.ToInt32(row["count"]);
                // A count of 0 spawns nothing; a pause holds the next spawn until it ends.
                for (int n = 0; n < count; n++)
                {
                    while (paused)
                    {
                        yield return null;
                    }
                    Spawn(row);
                    yield return new WaitForSeconds(1f);
                }
            }
        }

        while (paused || EnemiesLeft() > 0)
        {
            yield return null;
        }
        // Cleared so a later ClearRound does not stop a finished coroutine.
        spawning = null;
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            player.GetComponent<MainChar>().Win();
        }
    }

    private void Spawn(DataRow row)
    {
        var prefab = enemyPrefabs.Find(e => e.name == row["enemy"].ToString());
        sortingOrder++;
        var enemy = Instantiate(prefab, prefab.transform.position, Quaternion.identity);
        // Instantiate appends "(Clone)" to the name; the prefab name is put back.
        enemy.gameObject.name = prefab.name;
        // As children, enemies are counted by EnemiesLeft and destroyed by ClearRound.
        enemy.transform.SetParent(transform, true);
        enemy.Create(Convert.ToInt32(row["giveaway"]), Convert.ToInt32(row["giveaway_count"]),
            Convert.ToDouble(row["more_health"]));

        // The boss column is text that Convert.ToBoolean reads, such as "True".
        if (Convert.ToBoolean(row["boss"].ToString()) && BossGenerated != null)
        {
            BossGenerated(true);
        }
    }

    private int EnemiesLeft()
    {
        var left = 0;
        foreach (Transform child in transform)
        {
            // Give-away holders are children too; only children with an EnemyCharacter are
            // counted.
            if (child.GetComponent<EnemyCharacter>() != null)
            {
                left++;
            }
        }
        return left;
    }

    /// <summary>
    /// Drops the killed enemy's give-away: a holder at its place with the item in it.
    /// </summary>
    private void OnEnemyKilled(EnemyCharacter enemy, int giveAway, int giveAwayCount)
    {
        // giveAway is 1-based and 0 means no drop: giveAway 3 takes giveAwayItems[2].
        if (giveAway <= 0 || giveAway > giveAwayItems.Count)
        {
            return;
        }
        var item = giveAwayItems[giveAway - 1];
        // The holder is parented here so ClearRound removes drops left uncollected.
        var holder = Instantiate(giveAwayHolder, enemy.transform.position, Quaternion.identity);
        holder.transform.SetParent(transform, true);
        // at local zero: the holder sets it on its place holder keeping its local position
        var gaw = Instantiate(item, Vector3.zero, Quaternion.identity);
        gaw.name = item.name;
        gaw.Initialize(item.name, giveAwayCount, holder, hudUI);
        holder.Initialize(gaw, 5);
    }

    /// <summary>
    /// Stops the spawning and removes the round's enemies and give-aways.
    /// </summary>
    private void ClearRound()
    {
        if (spawning != null)
        {
            StopCoroutine(spawning);
            spawning = null;
        }
        // Destroy takes effect at the end of the frame, so the loop still walks every child.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// A win and a loss end the round the same way.
    /// </summary>
    private void OnRoundEnded(MainChar mainChar)
    {
        ClearRound();
    }

    private void OnShowMainMenu()
    {
        ClearRound();
    }

    private void OnGamePaused()
    {
        paused = true;
    }

    private void OnGameUnPaused()
    {
        paused = false;
    }

    private void OnCardFound(bool pause)
    {
        paused = pause;
    }

    /// <summary>
    /// The events are static, so the handlers added in Awake are removed here.
    /// </summary>
    private void OnDestroy()
    {
        EnemyCharacter.Killed -= OnEnemyKilled;
        MainChar.GameWin -= OnRoundEnded;
        MainChar.GameLose -= OnRoundEnded;
        PauseUI.SHOW_MAIN_MENU -= OnShowMainMenu;
        HudUI.GAME_PAUSED -= OnGamePaused;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPaused;
        CardFoundHandler.GAME_PAUSED -= OnCardFound;
    }
}
