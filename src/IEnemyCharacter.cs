/// <summary>
/// What the weapons see of an enemy: its id (12 is the flying SpaceShip, which the ground weapons
/// leave out), and the calls that hit it.
/// </summary>
public interface IEnemyCharacter
{
    int Id { get; }

    void EnableForHit();

    void HitEnemy(Weapon weapon);

    void ShowEffect(bool show);
}
