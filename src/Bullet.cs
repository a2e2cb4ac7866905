using UnityEngine;

/// <summary>
/// Base of the secondary weapons dropped at the tap point. Initialize takes the weapon by name and
/// the object's Rigidbody2D and Collider2D, and listens to the game's pause and un-pause.
/// </summary>
public class Bullet : MonoBehaviour
{
    protected Rigidbody2D rigid;
    protected Collider2D coll;
    [SerializeField]
    protected AudioClip audioClip;
    protected Weapon weaponRef;
    // A bullet past this x is off the screen and removed; subclasses set their own.
    protected float finalX = 15f;
    protected bool paused;

    private Vector2 pausedVelocity;

    public virtual void Initialize(string nameOfWeapon)
    {
        // a copy of the weapon's figures: a weapon may change its own (the Drum's Damage)
        weaponRef = WeaponsManager.Instance.GetWeaponByName(nameOfWeapon).Copy();
        rigid = GetComponent<Rigidbody2D>();
        coll = GetComponent<Collider2D>();
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
    }

    /// <summary>
    /// A moving body stops while paused and gets its velocity back on un-pause.
    /// </summary>
    protected virtual void OnGamePausedHandler()
    {
        paused = true;
        if (rigid != null && !rigid.isKinematic)
        {
            pausedVelocity = rigid.velocity;
            rigid.velocity = Vector2.zero;
        }
    }

    protected virtual void OnGameUnPausedHandler()
    {
        paused = false;
        if (rigid != null && !rigid.isKinematic)
        {
            rigid.velocity = pausedVelocity;
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D other)
    {
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
    }

    protected virtual void FixedUpdate()
    {
        if (!paused && transform.position.x > finalX)
        {
            DestroyGameObject();
        }
    }

    public void DestroyGameObject()
    {
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
    }
}
