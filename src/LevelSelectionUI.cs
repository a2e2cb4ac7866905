using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level map: its NodeUIs show the levels of NodesManager, in order (the first NodeUI is
/// level 1).
/// </summary>
public class LevelSelectionUI : MonoBehaviour
{
    [SerializeField]
    private List<NodeUI> nodes;

    [SerializeField]
    private List<Sprite> icons;

    public void Initialize()
    {
        int currentLevel = GameData.Instance.UserLevel;

        for (int i = 0; i < nodes.Count; i++)
        {
            nodes[i].Initialize(NodesManager.Instance.GetNodeById(i + 1), this, currentLevel);
        }
    }

    /// <summary>
    /// Null when no icon has that name.
    /// </summary>
    public Sprite GetIconByName(string name)
    {
        foreach (Sprite icon in icons)
        {
            if (icon.name == name)
            {
                return icon;
            }
        }
        return null;
    }
}
