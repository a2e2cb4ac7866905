/*
 * Reads every row of the Weapons table through GameData's database into Weapon objects, held by
 * one shared instance that Instance creates under a lock, so concurrent first calls still get a
 * single object. The list starts empty, so GetWeaponByName returns null until ParseData has run.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton holding the weapons read from the Weapons table. Each ParseData
/// replaces the list with fresh Weapon objects.
/// </summary>
public sealed class WeaponsManager
{
    private List<Weapon> weapons;

    private static WeaponsManager instance = null;
    private static readonly object padlock = new object();

    private WeaponsManager()
    {
        weapons = new List<Weapon>();
    }

    public static WeaponsManager Instance
    {
        get
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new WeaponsManager();
                }
                return instance;
            }
        }
    }

    public void ParseData()
    {
        string query = "select * from Weapons";
        DataTable table = GameData.Instance.Database.ExecuteQuery(query);
        List<Weapon> parsed = new List<Weapon>();
        foreach (DataRow row in table.Rows)
        {
            parsed.Add(new Weapon(
                Convert.ToInt32(row["id"]),
                row["name"].ToString(),
                Convert.ToInt32(row["counts"]),
                Convert.ToDouble(row["damage"]),
                Convert.ToInt32(row["current_level"]),
                (string)row["extra_data"]));
        }
        // The new list replaces the old one only after every row has converted, so a conversion
        // that throws leaves the previous weapons in place.
        weapons = parsed;
    }

    /// <summary>
    /// Null when no weapon has that name.
    /// </summary>
    public Weapon GetWeaponByName(string name)
    {
        // A linear scan with case-sensitive, ordinal string equality; when two rows share a name,
        // the earlier row's weapon is returned.
        foreach (Weapon weapon in weapons)
        {
            if (weapon.Name == name)
            {
                return weapon;
            }
        }
        return null;
    }
}
