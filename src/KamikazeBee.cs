/*
 * Bomb weapon launched with a downward diagonal velocity. Once below a set height, it finds
 * enemies in a radius, spawns a Blast object above that point, hands it those enemies and destroys
 * itself. Initialize sets up the physics and reads the per-level radius, and Update checks for
 * detonation every frame. BlastEvent tells static listeners which enemies were caught.
 */
using DG.Tweening;
using DragonBones;
using System;
using System.Collections.Generic;
using UnityEngine;

public class KamikazeBee : Bullet
{
    public static event KamakazeBeeEvents BlastEvent;

    protected float radius;
    /// <summary>
    /// Not assigned in this class, so the detonation height is 0 unless set elsewhere.
    /// </summary>
    protected float ypos;

    public GameObject blast;

    protected float blastPosAdjust = 3;

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);
        if (rigid != null)
        {
            rigid.WakeUp();
            rigid.isKinematic = false;
            // Starts moving 10 units right and 10 down per second.
            rigid.velocity = new Vector2(10, -10f);
            coll.enabled = false;
        }
        if (audioClip != null)
        {
            SFXManager.Instance.PlaySound(audioClip);
        }

        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("radius"))
        {
            Dictionary<string, object> radi = (Dictionary<string, object>)weaponRef.ExtraData["radius"];
            if (radi.ContainsKey(weaponRef.CurrentLevel.ToString()))
            {
                radius = (float)Convert.ToDouble(radi[weaponRef.CurrentLevel.ToString()]);
            }
        }
        else
        {
            radius = 2f;
        }
    }

    protected virtual void Update()
    {
        if (transform.position.y < ypos)
        {
            Collider2D[] otherColliders = Physics2D.OverlapCircleAll(this.transform.position, radius);
            List<GameObject> enemies = new List<GameObject>();
            if (otherColliders != null && otherColliders.Length > 0)
            {
                foreach (Collider2D item in otherColliders)
                {
                    IEnemyCharacter enemy = item.GetComponent<IEnemyCharacter>();
                    if (enemy != null && enemy.Id != 12)
                    {
                        enemies.Add(item.gameObject);
                        // Enemies are only enabled for hits here, not hit; the list goes to the
                        // Blast object below.
                        enemy.EnableForHit();
                    }
                }
            }
            Vector2 blastPosition = this.transform.position;
            // The blast spawns 3 units above the detonation point, e.g. at y 2.8 for a bee at y
            // -0.2.
            blastPosition.y = blastPosition.y + blastPosAdjust;
            GameObject blastObj = Instantiate(blast, blastPosition, Quaternion.identity);
            if (blastObj != null)
            {
                UnityEngine.Camera.main.DOShakePosition(0.25f, 1, 50, 200);
                // The weapon name passed is "Kamikaze Bee", from ToString.
                blastObj.GetComponent<Blast>().Initialize(ToString());
                blastObj.GetComponent<Blast>().SendEnemies(enemies);
                // BlastEvent is raised only when at least one enemy was caught.
                if(enemies.Count > 0 && BlastEvent != null)
                {
                    BlastEvent(enemies);
                }
            }
            Destroy(this.gameObject);
        }
    }

    public override string ToString()
    {
        return "Kamikaze Bee";
    }
}
public delegate void KamakazeBeeEvents(List<GameObject> enemies);
