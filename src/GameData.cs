/*
 * Holds the game's settings and currencies in a lazily created, lock-guarded singleton backed by a
 * SQLite database. Initialize copies the GameSettings row into fields. Most setters then write the
 * new value back with an UPDATE before or after changing the field, so fields and table stay in
 * step. The Coins and Potions setters also raise static events when the value changes. Objective
 * data is read and written per key in the Objectives table, and CreateDatabase or the Database
 * getter decides which file backs every query.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public delegate void CoinEvent(int coins);
public sealed class GameData {
	private bool isSoundOn;
	private bool isSfxOn;
	private bool isAdsOn;
	private bool isVibrationOn;
	private bool codeShared;
	private bool shopTutorial;
	private bool mode_2x;
	private bool tutorial_world_1;
	private bool tutorial_world_2;
	private bool tutorial_world_3;
	private int coins;
	private int userLevel;
	private int potions;
	private int replayCoinsDevider;
	private int multikill;
	private int bonusUnlocksAtLevel;
	private int elixierFillTime;

	private string tableName = "GameSettings";

	public Dictionary<int, int> shopSelectedItems;
	public Dictionary<string, bool> worldOneTutorialSteps;

	/// <summary>
	/// Opened lazily by the Database getter or replaced by CreateDatabase; every query in this
	/// class goes through it.
	/// </summary>
	private SqliteDatabase database;

	public bool isDraggingScondaryWeapon;
	public bool skipMainMenu;
	public int soundLoopCounter;

	private static Dictionary<string, int> hm;

	private static GameData instance = null;
	private static readonly object padlock = new object();

	public static string[] OLD_DATABASE_NAMES = {"game_v21.db", "game_v20.db", "game_v19.db", "game_v18.db", "RageMo_exlixier_on_time.db"};
	public static string DATABASE_NAME = "game_v22.db";
	public static string TUTORIAL_DATABASE_NAME = "game_tutorial.db";

	public static int TOTAL_LEVELS = 32;

	public static event CoinEvent CoinsChanged;
	public static event CoinEvent PotionsChanged;

	/// <summary>
	/// These defaults hold until Initialize finds a settings row, and each weapon pick slot is
	/// seeded with -1.
	/// </summary>
	private GameData()
	{
		coins = 9696969;
		potions = 9696969;
		multikill  = 0;
		isSoundOn = true;
		isSfxOn = true;
		isAdsOn = true;
		isVibrationOn = true;
		replayCoinsDevider = 5;
		bonusUnlocksAtLevel = 2;
		elixierFillTime = 10;
		codeShared = false;
		shopTutorial = false;
		mode_2x = false;
		tutorial_world_1 = false;
		tutorial_world_2 = false;
		tutorial_world_3 = false;
		userLevel = 1;
		soundLoopCounter = 1;
		isDraggingScondaryWeapon = false;
		skipMainMenu = false;
		shopSelectedItems = new Dictionary<int, int>();
		worldOneTutorialSteps = new Dictionary<string, bool>();
		shopSelectedItems[(int) TapDefenseConstants.WEAPON_PICKS.PRIMARY] = -1;
		shopSelectedItems[(int) TapDefenseConstants.WEAPON_PICKS.SECONDARY] = -1;
		shopSelectedItems[(int) TapDefenseConstants.WEAPON_PICKS.FLANK] = -1;
		shopSelectedItems[(int) TapDefenseConstants.WEAPON_PICKS.BACKUP] = -1;
		this.unityAdsId = "YOUR_UNITY_ADS_GAME_ID";
	}

	public string unityAdsId { get; private set; }


	public static GameData Instance {
		get {
			lock (padlock) {
				if (instance == null) {
					instance = new GameData();
				}
				return instance;
			}
		}
	}
	
	/// <summary>
	/// Reads every row of GameSettings, with later rows overwriting earlier ones; with no rows the
	/// constructor defaults remain. A malformed number or boolean string throws from int.Parse or
	/// Convert.ToBoolean.
	/// </summary>
	public void Initialize() {
		string query = "select * from " + tableName;
		DataTable settings = Database.ExecuteQuery(query);
		List<DataRow> rows = settings.Rows;

		foreach (DataRow row in rows) {
			userLevel = int.Parse(row["userLevel"].ToString());
			isSoundOn = Convert.ToBoolean(row["music"].ToString());
			isSfxOn = Convert.ToBoolean(row["sfx"].ToString());
			isAdsOn = Convert.ToBoolean(row["ad_choice"].ToString());
			codeShared = Convert.ToBoolean(row["code_shared"].ToString());
			shopTutorial = Convert.ToBoolean(row["shopTutorial"].ToString());
			mode_2x = Convert.ToBoolean(row["mode_2x"].ToString());
			isVibrationOn = Convert.ToBoolean(row["vibrates"].ToString());
			coins = int.Parse(row["coins"].ToString());
			potions = int.Parse(row["potions"].ToString());
			multikill = int.Parse(row["multikill"].ToString());
			replayCoinsDevider = int.Parse(row["replay_coins_divider"].ToString());
			bonusUnlocksAtLevel = int.Parse(row["bonus_unlocks_at_level"].ToString());
			elixierFillTime = int.Parse(row["elixir_fill_time"].ToString());
			tutorial_world_1 = Convert.ToBoolean(row["tutorial_world_1"].ToString());
			tutorial_world_2 = Convert.ToBoolean(row["tutorial_world_2"].ToString());
			tutorial_world_3 = Convert.ToBoolean(row["tutorial_world_3"].ToString());

		}

		// A loaded coin count at or above 36363636 is replaced with 400 through the Coins setter,
		// so CoinsChanged fires and the value is written back.
		if(coins >= 36363636)
			Coins = 400;
	}

	/// <summary>
	/// Doubles single quotes so a key can sit inside a quoted SQL literal; null passes through
	/// unchanged.
	/// </summary>
	private static string EscapeSql(string value) {
		return value == null ? null : value.Replace("'", "''");
	}

	public void SaveKey(string key, bool achieved) {
		string table = "Objectives";
		// The bool is concatenated as True or False, the same text Convert.ToBoolean reads back in
		// Initialize.
		string query = "UPDATE "+ table +" SET completed = '" + achieved + "' where key = '" + EscapeSql(key) + "'";
		Database.ExecuteNonQuery(query);
	}
	
	/// <summary>
	/// Returns Crate for each listed id and appends _Black to any other id, so Rifle becomes
	/// Rifle_Black.
	/// </summary>
	public string LockIcon(string id) {
		string newId = id;
		switch (id) {
		case "Shotgun":
		case "Mp5":
		case "M29":
		case "Moltov":
		case "Kamikaze Bee":
		case "Penguin":
		case "Elephant":
		case "Drum":
		case "GrenadeLauncher":
		case "Handgun":
		case "Sniper":
		case "Beaver":
		case "Pig":
		case "Chicken":
			newId = "Crate";
			break;
		default:
			newId = id + "_Black";
			break;
		}
		return newId;
	}

	public bool IsSoundOn {
		get {
			return isSoundOn;
		}
		set {
			// The table is written before the field, so if ExecuteNonQuery throws, the field keeps
			// its old value.
			string query = "UPDATE GameSettings SET music = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.isSoundOn = value;
		}
	}
	
	public bool IsSfxOn {
		get {
			return isSfxOn;
		}
		set {
			string query = "UPDATE GameSettings SET sfx = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.isSfxOn = value;
		}
	}

	public bool IsAdsOn {
		get {
			return isAdsOn;
		}
		set {
			string query = "UPDATE GameSettings SET ad_choice = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.isAdsOn = value;
		}
	}

	public bool ShopTutorialFinished {
		get {
			return shopTutorial;
		}

		set{
			string query = "UPDATE GameSettings SET shopTutorial = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.shopTutorial = value;
		}
	}

	public bool Mode2X {
		get {
			return mode_2x;
		}
		
		set {
			string query = "UPDATE GameSettings SET mode_2x = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.mode_2x = value;
			// Turning 2x mode on turns ads off, and turning it off turns them on, through IsAdsOn,
			// which issues its own UPDATE.
			this.IsAdsOn = !value;
		}
	}

	public bool CodeShared {
		get {
			return codeShared;
		}
		
		set {
			string query = "UPDATE GameSettings SET code_shared = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.codeShared = value;
		}
	}
	
	public bool IsAdsAvailable {
		get {
			// 2x mode overrides everything; otherwise ads need both the user's choice and
			// Advertisement.IsReady().
			if (mode_2x) {
				return false;
			}
			
			if (isAdsOn && Advertisement.IsReady()) {
				return true;
			} else {
				return false;
			}
		}
	}
	
	public bool IsVibrationOn {
		get {
			return isVibrationOn;
		}
		set {
			string query = "UPDATE GameSettings SET vibrates = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.isVibrationOn = value;
		}
	}
	
	/// <summary>
	/// Returns killed from the first matching row, or 0 when the key has no row.
	/// </summary>
	public int GetKilledCountByKey(string key) {
		string table = "Objectives";
		string query = "select killed from " + table + " where key = '" + EscapeSql(key) + "'";
		DataTable objectives = Database.ExecuteQuery(query);
		List<DataRow> rows = objectives.Rows;
		foreach (DataRow row in rows) {
			return int.Parse(row["killed"].ToString());
		}
		return 0;
	}

	public int UserLevel {
		get {
			return userLevel;
		}
		// Writes to the table even when the level is unchanged; only the log line depends on a
		// change.
		set {
			int oldUserLevel = userLevel;
			userLevel = value;
			if(oldUserLevel != userLevel){
				ConsoleApp.Log("setting userLevel " + value);
			}
			string query2 = "update GameSettings set userLevel = " + userLevel;
			Database.ExecuteNonQuery(query2);
		}
	}

	public int Coins {
		get {
			return coins;
		}
		// The field changes before the event, so handlers reading Coins see the new value; the
		// UPDATE runs whether or not the value changed.
		set {
			int beforeValue = coins;
			coins = value;

			if(beforeValue != coins && CoinsChanged != null){
				CoinsChanged(coins);
			}
			string query2 = "update GameSettings set coins = " + coins;
			Database.ExecuteNonQuery(query2);
		}
	}

	public int Potions{
		get {
			return potions;
		}
		set {
			int beforeValue = potions;
			potions = value;

			if(beforeValue != potions && PotionsChanged != null){
				PotionsChanged(potions);
			}
			string query2 = "update GameSettings set potions = " + potions;
			Database.ExecuteNonQuery(query2);
		}
	} 

	public int ReplayCoinsDevider {
		get {
			return replayCoinsDevider;
		}
	}
    
    public int Multikill{
        get{
            return multikill;
        }
    }

	public int BonusUnlocksAtLevel {
		get {
			return bonusUnlocksAtLevel;
		}
	}

	public int ElixierFillTime {
		get {
			return elixierFillTime;
		}
	}

	//TUTORIAL HARD CODE VAR ADAPTERS
	public bool IsWorldOneTutorialCompleted{
		// Only level 1 consults the stored flag; at any other level the tutorial reports as
		// completed.
		get{
			if(UserLevel == 1)
				return this.tutorial_world_1;
			else
				return true;
		}

		set{
			string query = "UPDATE GameSettings SET tutorial_world_1 = '" + value + "'";
			Database.ExecuteNonQuery(query);
			this.tutorial_world_1 = value;
		}
	}

	/// <summary>
	/// Replaces the database object; call it before Initialize to choose which file the settings
	/// are read from.
	/// </summary>
	public void CreateDatabase(string dbName = null){
		if(dbName == null)
		{
			database = new SqliteDatabase(DATABASE_NAME);
		}
		else
		{
			database = new SqliteDatabase(dbName);
		}
	}

	/// <summary>
	/// Opens DATABASE_NAME on first use when CreateDatabase has not run.
	/// </summary>
	public SqliteDatabase Database {
		get {
			if(database == null)
				database = new SqliteDatabase(DATABASE_NAME);
			return database;
		}
	}

}
