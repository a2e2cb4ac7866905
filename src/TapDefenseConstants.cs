/// <summary>
/// Shared game constants. WEAPON_PICKS are the four weapon slots that GameData.shopSelectedItems
/// keeps, by their int value.
/// </summary>
public class TapDefenseConstants
{
    public enum WEAPON_PICKS { PRIMARY, SECONDARY, FLANK, BACKUP }
}
