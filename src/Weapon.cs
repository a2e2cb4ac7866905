using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// One row of the Weapons table. Setting Count stores the new count in the database; Damage is
/// kept in memory only.
/// </summary>
public class Weapon
{
    private int id;
    private string name;
    private int count;
    private double damage;
    private int currentLevel;
    private Dictionary<string, object> extraData;

    public Weapon(int id, string name, int count, double damage, int currentLevel, string extraData)
    {
        this.id = id;
        this.name = name;
        this.count = count;
        this.damage = damage;
        this.currentLevel = currentLevel;
        // A NULL extra_data gives null.
        this.extraData = Json.Deserialize(extraData) as Dictionary<string, object>;
    }

    public int Id
    {
        get { return id; }
    }

    public string Name
    {
        get { return name; }
    }

    public int Count
    {
        get { return count; }
        set
        {
            count = value;
            GameData.Instance.Database.ExecuteNonQuery("UPDATE Weapons SET counts = @p0 WHERE name = @p1", count, name);
        }
    }

    public double Damage
    {
        get { return damage; }
        set { damage = value; }
    }

    public int CurrentLevel
    {
        get { return currentLevel; }
    }

    public Dictionary<string, object> ExtraData
    {
        get { return extraData; }
    }

    /// <summary>
    /// The same figures in a Weapon of its own, for one dropped weapon.
    /// </summary>
    public Weapon Copy()
    {
        return (Weapon)MemberwiseClone();
    }
}
