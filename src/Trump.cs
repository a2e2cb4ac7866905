/*
 * Runs a shielded enemy that splits on death. Remove plays the death state once and spawns two
 * copies of refrenceEnemy at its position, and RemoveGameObject destroys the object directly.
 */
using UnityEngine;
using DG.Tweening;

public class Trump : DrillerCarShieldedCharacter
{
  protected override void Remove()
  {
    if (!once)
    {
      once = true;
      if (animator != null && !string.IsNullOrEmpty(deathState))
      {
        if (deathSound != null)
        {
          SFXManager.Instance.PlaySound(deathSound);
        }
        animator.Play(deathState, 1);
        canMove = false;
        charCollider.enabled = false;

        if (refrenceEnemy != null)
        {
          // sortingOrder is raised before each spawn, so each copy is created with a different
          // value.
          EnemyManager.Instance.sortingOrder++;
          var enemy = Instantiate(refrenceEnemy, transform.position, Quaternion.identity);
          enemy.gameObject.name = refrenceEnemy.name;
          enemy.Create(0, 0, 0, string.Empty, true);
          enemy.transform.parent = transform.parent;

          EnemyManager.Instance.sortingOrder++;
          var enemy2 = Instantiate(refrenceEnemy, transform.position, Quaternion.identity);
          enemy2.gameObject.name = refrenceEnemy.name;
          // The second copy uses version V2_, shrinks to half size and slides one unit right over
          // 0.25 s.
          enemy2.Create(0, 0, 0, "V2_", true);
          enemy2.transform.DOScale(0.5f, 0.1f);
          enemy2.transform.parent = transform.parent;
          enemy2.transform.DOMoveX(transform.position.x + 1, 0.25f);

          // Tweens targeting the health bar and this object are stopped without completing.
          DOTween.Kill(healthTransform, false);
          DOTween.Kill(gameObject, false);
        }

      }
    }
  }

  protected override void RemoveGameObject()
  {
    Destroy(gameObject);
  }
}
