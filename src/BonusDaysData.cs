/*
 * Tracks a daily-play streak and notification timing, stored in the BonusData table through
 * GameData's database. Initialize must run first. It reads the row and parses two JSON blobs of
 * per-level reward tables, then either records a first day or calls IsEligible. IsEligible
 * advances or resets the streak, rolls random rewards with GetRewards, raises the static BonusDay
 * event and saves the date.
 */
using System;
using MiniJSON;
using System.Collections.Generic;

public delegate void BonusDaysDataEvent(int playedDays, Dictionary<string, int> randomItems);
public class BonusDaysData {


	public const string tableName = "BonusData";

	static BonusDaysData instance = null;
	private static readonly object padlock = new object();

	string lastPlayedDate;
	string lastNotification;
    int successivePlayedDays;
    /// <summary>
    /// Default interval, replaced by the notification_time_seconds column whenever Initialize reads
    /// a row.
    /// </summary>
    int notificationSeconds = 10800;

	bool _initialized;
	bool canStartTimer;
	string jSonData;
	string notificationJsonData;
	Dictionary<string, object> dailyBonusData;
	Dictionary<string, object> notificationData;

	System.DateTime lastNotificationDateTime;
	System.DateTime nextNotificationTime;

	List<string> rewards;

    public static event BonusDaysDataEvent BonusDay;
	BonusDaysData () {
		rewards  = new List<string>();
	}

	public static BonusDaysData Instance
	{
		get
		{
			lock (padlock)
			{
				if (instance == null)
				{
					instance = new BonusDaysData();
				}
				return instance;
			}
		}
	}


	/// <summary>
	/// The body runs only once, and later calls return false. Every row is read, and later rows
	/// overwrite earlier ones. Returns true only when last_played was null; a returning player's
	/// new day is handled inside IsEligible and does not affect the return value.
	/// </summary>
	public bool Initialize()
	{
		bool newDayRegistered = false;
		if (!_initialized)
		{
			
            string query = "select * from BonusData";

			DataTable bonusData = GameData.Instance.Database.ExecuteQuery(query);
			List<DataRow> rows = bonusData.Rows;
			foreach (DataRow row in rows)
			{	
				object lastPlayedDateTmp = row["last_played"];
				notificationSeconds = Convert.ToInt32(row["notification_time_seconds"].ToString());
				jSonData = row["data"].ToString();
				dailyBonusData = (Dictionary<string, object>) Json.Deserialize(jSonData);

				notificationJsonData = row["notification_data"].ToString();
				notificationData = (Dictionary<string, object>) Json.Deserialize(notificationJsonData);

				// A null last_played marks a first run: today and now are stored, the streak is
				// saved as 0, and no rewards are rolled.
				if(lastPlayedDateTmp == null)
				{	
					lastPlayedDate = DateTime.Now.ToString ("yyyy-MM-dd");
					lastNotification = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

					lastNotificationDateTime = System.Convert.ToDateTime(lastNotification);
					nextNotificationTime = lastNotificationDateTime;

					ConsoleApp.Log("first day: " + lastPlayedDate);
					UpdateDates();
					UpdateNotificationDates();
					newDayRegistered = true;
				}
				else
				{
					lastPlayedDate = row["last_played"].ToString();
					lastNotification = row["last_notification"].ToString();

					lastNotificationDateTime = System.Convert.ToDateTime(lastNotification);
                    nextNotificationTime = lastNotificationDateTime.AddSeconds(notificationSeconds);

					successivePlayedDays = Convert.ToInt32(row["successive_played_days"].ToString());
					IsEligible();
				}
			}
		}
		_initialized = true;
		return newDayRegistered;
	}

	public void UpdateNotificationDates()
	{

		// Formatting and re-parsing drops fractional seconds, so the in-memory time matches what
		// is stored in the table.
		lastNotification = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

		lastNotificationDateTime = System.Convert.ToDateTime(lastNotification);

        // The UPDATE has no WHERE clause, so every row of BonusData receives the new time.
        string query = "UPDATE BonusData SET last_notification = '" + lastNotification + "'";
        nextNotificationTime = lastNotificationDateTime.AddSeconds(notificationSeconds);

		GameData.Instance.Database.ExecuteNonQuery(query);

	}

	void UpdateDates()
	{
		lastPlayedDate = DateTime.Now.ToString ("yyyy-MM-dd");
		string query = "UPDATE BonusData SET last_played = '" + lastPlayedDate + "', successive_played_days = " + successivePlayedDays;
		GameData.Instance.Database.ExecuteNonQuery(query);

	}



	void GetRewards()
	{
		string level = GameData.Instance.UserLevel.ToString();
		Dictionary<string, int> tmpDictItems = null;
		if(dailyBonusData.ContainsKey(level))
		{
			tmpDictItems = new Dictionary<string, int>();
			List<object> todaysData = (List<object>)dailyBonusData[level];
			foreach (object dataObj in todaysData)
			{
				Dictionary<string, object> tmpData = (Dictionary<string, object>)dataObj;

				// Picks one key position per entry, and the inner loop walks the dictionary until
				// the counter reaches that position. If an earlier entry already awarded the
				// chosen key, the counter moves past the index and this entry adds nothing.
				int randomIndex = UnityEngine.Random.Range(0, tmpData.Keys.Count);
				int tempCounter = 0;
				foreach(KeyValuePair<string, object> reward in tmpData)
				{
					// rewards
					if(randomIndex == tempCounter && !tmpDictItems.ContainsKey(reward.Key))
					{
						int value = Convert.ToInt32(reward.Value);
						if(reward.Key == "Coins"){
							// Range excludes its upper bound, so a Coins value of 200 yields 150
							// to 199, and another item with value 5 yields 1 to 4.
							value = UnityEngine.Random.Range(value - 50, value);
						}
						else
						{
							value = UnityEngine.Random.Range(1, value);    
						}
						tmpDictItems.Add(reward.Key, value);
						break;
					}
					tempCounter++;
				}
			}
		}
		// A level missing from the data leaves tmpDictItems null, and no event is raised.
		if(tmpDictItems != null && BonusDay != null)
		{
            BonusDay(successivePlayedDays, tmpDictItems);
		}
	}


	/// <summary>
	/// Same roll as GetRewards but over the notification table, returned to the caller; null when
	/// the user level has no entry.
	/// </summary>
	public Dictionary<string, int> GetNotificationRewards()
	{
		string level = GameData.Instance.UserLevel.ToString();
		Dictionary<string, int> tmpDictItems = null;
		if(notificationData.ContainsKey(level))
		{
			tmpDictItems = new Dictionary<string, int>();
			List<object> todaysData = (List<object>)notificationData[level];
			foreach (object dataObj in todaysData)
			{
				Dictionary<string, object> tmpData = (Dictionary<string, object>)dataObj;
				ConsoleApp.Log("---------------------------" + tmpData.Keys.Count);
				int randomIndex = UnityEngine.Random.Range(0, tmpData.Keys.Count);
				int tempCounter = 0;
				foreach(KeyValuePair<string, object> reward in tmpData)
				{
					ConsoleApp.Log("randomIndex: " + randomIndex + "key = "+ reward.Key +", value: "+ reward.Value +", tempCounter: " + tempCounter); 

					// rewards
					if(randomIndex == tempCounter && !tmpDictItems.ContainsKey(reward.Key))
					{
						int value = Convert.ToInt32(reward.Value);
						if(reward.Key == "Coins"){
							value = UnityEngine.Random.Range(value - 50, value);
						}
						else
						{
							value = UnityEngine.Random.Range(1, value);    
						}
							
						tmpDictItems.Add(reward.Key, value);
						break;
					}
					tempCounter++;
				}
			}
		}

		return tmpDictItems;
	}

	/// <summary>
	/// Only whole days count, because both sides are parsed from yyyy-MM-dd strings. A one-day gap
	/// extends the streak, a longer gap restarts it at 1, and same-day or negative gaps change
	/// nothing. The streak changes before GetRewards so the event reports the new count, and
	/// UpdateDates saves it afterward.
	/// </summary>
	public bool IsEligible()
	{		
		bool newDay = false;
		DateTime lastPlayed = System.Convert.ToDateTime(lastPlayedDate);

		lastNotificationDateTime = System.Convert.ToDateTime(lastNotification);

        nextNotificationTime = lastNotificationDateTime.AddSeconds(notificationSeconds);

		string today = DateTime.Now.ToString ("yyyy-MM-dd");
		DateTime currentDay = System.Convert.ToDateTime(today);

		TimeSpan diff = currentDay.Subtract (lastPlayed);

		if (diff.Days == 1) {			
            successivePlayedDays++;
            GetRewards();
            newDay = true;
            UpdateDates();

		} else if(diff.Days > 1) {
            successivePlayedDays = 1;
            GetRewards();
            newDay = true;
            UpdateDates();
		}
		return newDay;
	}

	/// <summary>
	/// Returns true exactly once after Initialize has run; calls made before initialization return
	/// false without using up that single true.
	/// </summary>
	public bool CanStartTimer()
	{
		if(_initialized && !canStartTimer)
		{
			canStartTimer = true;
			return true;
		}
		return false;
	}


	public DateTime LastNotificationDateTime
	{
		get
		{
			return lastNotificationDateTime;
		}
	}


	public int NotificationSeconds
	{
		get
		{
			return notificationSeconds;
		}
	}

	public DateTime NextNotificationTime
	{
		get
		{
			return nextNotificationTime;
		}
	}
}
