using DG.Tweening;
using UnityEngine;

/// <summary>
/// A big enemy with a health bar (healthTransform, scaled along x to the health left) that carries
/// another enemy (refrenceEnemy), which its subclasses let out when it is destroyed.
/// </summary>
public class DrillerCarShieldedCharacter : EnemyCharacter
{
    [SerializeField]
    protected EnemyCharacter refrenceEnemy;

    [SerializeField]
    protected Transform healthTransform;

    private double fullHealth;

    public override void Create(int DeadWeaponGiveAwayName = 0, int DeadWeaponGivAwayCount = 0,
        double moreHealth = 0, string version = "", bool positionOverride = false)
    {
        base.Create(DeadWeaponGiveAwayName, DeadWeaponGivAwayCount, moreHealth, version, positionOverride);
        fullHealth = health;
    }

    public override void HitEnemy(Weapon weapon)
    {
        if (healthTransform != null && !once)
        {
            var scale = healthTransform.localScale;
            scale.x = (float)System.Math.Max(0, (health - weapon.Damage) / fullHealth);
            healthTransform.DOScale(scale, 0.2f);
        }
        base.HitEnemy(weapon);
    }
}
