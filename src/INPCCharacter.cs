/// <summary>
/// A helper standing by the house: the enemies hit it instead of the main character.
/// </summary>
public interface INPCCharacter
{
    void TakeDamage(double damage);
}
