using System;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton holding the levels read from the Levels table. The win popup updates
/// the cached nodes when it stores a clear.
/// </summary>
public sealed class NodesManager
{
    private List<Node> nodes;

    private static NodesManager instance = null;
    private static readonly object padlock = new object();

    private NodesManager()
    {
    }

    public static NodesManager Instance
    {
        get
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new NodesManager();
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// Reads the Levels table again, replacing the cached nodes.
    /// </summary>
    public void ParseData()
    {
        string query = "select * from Levels";
        DataTable table = GameData.Instance.Database.ExecuteQuery(query);
        List<Node> parsed = new List<Node>();
        foreach (DataRow row in table.Rows)
        {
            parsed.Add(new Node(
                Convert.ToInt32(row["id"]),
                Convert.ToString(row["level"]),
                Convert.ToString(row["icon"]),
                Convert.ToBoolean(row["locked"].ToString()),
                Convert.ToBoolean(row["cleared"].ToString()),
                Convert.ToInt32(row["stars"])));
        }
        nodes = parsed;
    }

    /// <summary>
    /// Null when no level has that id. The table is read on first use.
    /// </summary>
    public Node GetNodeById(int id)
    {
        if (nodes == null)
        {
            ParseData();
        }

        foreach (Node node in nodes)
        {
            if (node.Id == id)
            {
                return node;
            }
        }
        return null;
    }
}
