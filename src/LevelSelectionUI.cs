using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level map: its NodeUIs show the levels of NodesManager, in order (the first NodeUI is
/// level 1), and tutorial step 7 points at the next level to play.
/// </summary>
public class LevelSelectionUI : MonoBehaviour
{
    [SerializeField]
    private List<NodeUI> nodes;

    [SerializeField]
    private List<Sprite> icons;

    private Tutorial tutorial;

    private void Awake()
    {
        NodeUI.LEVEL_SELECTED += OnLevelSelectedHandler;
    }

    public void Initialize()
    {
        int currentLevel = GameData.Instance.UserLevel;

        for (int i = 0; i < nodes.Count; i++)
        {
            nodes[i].Initialize(NodesManager.Instance.GetNodeById(i + 1), this, currentLevel);
        }

        // tutorial step 7 points at the node of the next level to play
        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(7);
        if (tutorial != null && currentLevel <= nodes.Count)
        {
            TutorialHandler.Instance.DisplayUI(7, nodes[currentLevel - 1].transform.position);
        }
    }

    // selecting a level completes tutorial step 7
    private void OnLevelSelectedHandler(Node node)
    {
        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(7);
        }
        tutorial = null;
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

    private void OnDestroy()
    {
        NodeUI.LEVEL_SELECTED -= OnLevelSelectedHandler;
    }
}
