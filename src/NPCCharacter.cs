using UnityEngine;

/// <summary>
/// Chicken, Beaver or Pig (tagged NPC): it stands by the house, takes the damage of the enemies
/// attacking there and is removed at zero health.
/// </summary>
public class NPCCharacter : MonoBehaviour, INPCCharacter
{
    [SerializeField]
    private double health = 30;

    public void TakeDamage(double damage)
    {
        if (health <= 0)
        {
            return;
        }
        health -= damage;
        if (health <= 0)
        {
            Destroy(gameObject);
        }
    }
}
