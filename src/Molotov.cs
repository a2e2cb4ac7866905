/*
 * Molotov variant of the kamikaze bomb that keeps the bee's launch setup. Once below y -1, it
 * shows a pooled splash and destroys itself. Its OnDestroy spawns a blast and attaches a FireArms
 * burn to each enemy within 2 units.
 */
using UnityEngine;

public class Molotov : KamikazeBee
{
    [SerializeField]
    private GameObject arm;

    protected override void Update()
    {
        // This replaces the bee's detonation entirely, so ypos and the per-level radius are not
        // used.
        if (transform.position.y < -1f)
        {
            GameObject splash = TapObjectPool.Instance.GetPooledObject();
            splash.SetActive(true);
            splash.transform.position = this.transform.position;
            KillMe();
        }
    }

    private void ExplosionDamage(Vector2 center, float radius)
    {
        Collider2D[] otherColliders = Physics2D.OverlapCircleAll(center, radius);

        int index = 0;
        GameObject blastobj = Instantiate(blast, center, Quaternion.identity);
        blastobj.GetComponent<ArmatureComponentRemoveScript>().Initialize("Blast", null);
        for (; index < otherColliders.Length; index++)
        {
            IEnemyCharacter enemy = otherColliders[index].GetComponent<IEnemyCharacter>();
            if (enemy != null && enemy.Id != 12)
            {
                GameObject armObj = Instantiate(arm, Vector3.zero, Quaternion.identity);
                // Parented without keeping world position, the arm sits at the enemy's origin and
                // is destroyed along with the enemy.
                armObj.transform.SetParent(otherColliders[index].transform, false);
                FireArms fireArms = armObj.GetComponent<FireArms>();
                fireArms.Initialize(weaponRef, enemy);
            }
        }
    }

    private void KillMe()
    {
        Destroy(this.gameObject);
        if (audioClip != null)
        {
            SFXManager.Instance.PlaySound(audioClip);
        }
    }

    public override string ToString()
    {
        return "Moltov";
    }

    protected override void OnDestroy()
    {
        // Runs on every destruction of the object, not only on the landing path through KillMe.
        ExplosionDamage(this.transform.position,2f);
        base.OnDestroy();
    }
}
