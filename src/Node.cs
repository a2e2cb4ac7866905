/// <summary>
/// One level of the map, as the Levels table stores it.
/// </summary>
public class Node
{
    public int Id { get; private set; }
    public string Level { get; private set; }
    // "briefcase,weapon"; empty for a plain level.
    public string Icon { get; private set; }
    public bool Locked { get; set; }
    public bool Cleared { get; set; }
    public int StarRating { get; set; }

    public Node(int id, string level, string icon, bool locked, bool cleared, int starRating)
    {
        Id = id;
        Level = level;
        Icon = icon;
        Locked = locked;
        Cleared = cleared;
        StarRating = starRating;
    }

    public override string ToString()
    {
        return string.Format("[Node: Id={0}, Level={1}, Icon={2}, Locked={3}, Cleared={4}, StarRating={5}]", Id, Level, Icon, Locked, Cleared, StarRating);
    }
}
