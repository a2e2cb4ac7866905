using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the unlocked helpers (table NPC) by the house for a round, as its children, and unlocks
/// new ones.
/// </summary>
public class NPCManager : MonoBehaviour
{
    // Room between two helpers, going right from this object's place.
    private const float Spacing = 0.75f;

    private static NPCManager _instance;

    // Chicken, Beaver, Pig: found by name.
    [SerializeField]
    private List<NPCCharacter> npcPrefabs;

    public static NPCManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    public void ParseData(int level)
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        var table = GameData.Instance.Database.ExecuteQuery("select * from NPC where unlocked = @p0", "True");
        var place = 0;
        foreach (var row in table.Rows)
        {
            var prefab = npcPrefabs.Find(n => n.name == row["name"].ToString());
            var position = transform.position + new Vector3(place * Spacing, 0, 0);
            var npc = Instantiate(prefab, position, Quaternion.identity);
            npc.gameObject.name = prefab.name;
            npc.transform.SetParent(transform, true);
            place++;
        }
    }

    public void UnlockNPC(string name, bool fromShop)
    {
        GameData.Instance.Database.ExecuteNonQuery("update NPC set unlocked = @p0 where name = @p1", "True", name);
        CardFoundHandler.Instance.ShowAnimation(name, fromShop);
    }
}
