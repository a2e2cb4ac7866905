/*
 * Create readies an enemy after it is instantiated, and each frame FlyUpdate walks it to stopAt,
 * where the first arrival calls Attack. The attack's one-shot animation ends in
 * AnimationEventHandler, which deals the damage and schedules the next Attack after interval.
 * HitEnemy lowers health and calls Remove at zero or below. Remove sets once, raises Killed and
 * plays the death state, whose end destroys the object. The paused and freez flags stop or slow
 * both the walk and the animation.
 */
using System.Collections.Generic;
using DragonBones;
using UnityEngine;

public delegate void EnemyCharacterEvent(EnemyCharacter enemy, int giveAway, int giveAwayCount);

/// <summary>
/// An enemy: walks left by speed per second from the right edge to stopAt, then attacks every
/// interval seconds: the NPCs standing near it, or else the main character. Weapons hit it until
/// its health is gone; then it raises Killed with the give-away it drops, plays its death and goes.
/// </summary>
public class EnemyCharacter : MonoBehaviour, IEnemyCharacter
{
    /// <summary>
    /// Static, so one handler hears every enemy; raised once per enemy from Remove, before the
    /// death animation, while the object still stands where it died.
    /// </summary>
    public static event EnemyCharacterEvent Killed;

    // Where enemies come in, and how near an NPC must stand to be attacked instead of the Player.
    private const float SpawnX = 10f;
    private const float NpcReach = 2f;

    [SerializeField]
    protected int id;
    [SerializeField]
    protected double health = 10;
    [SerializeField]
    protected double damage = 5;
    [SerializeField]
    protected float speed = 1.5f;
    [SerializeField]
    protected float interval = 2f;
    [SerializeField]
    protected float stopAt = -4f;
    /// <summary>
    /// Divides both the walk step and the animation speed while freez is set: with 3, a speed of
    /// 1.5 walks 0.5 units a second.
    /// </summary>
    [SerializeField]
    protected float freezDivider = 3f;

    [SerializeField]
    protected string walkState = "Walk", attackState = "Attack", deathState = "Death";
    [SerializeField]
    protected AudioClip walkSound, attackSound, deathSound;

    [SerializeField]
    private TextMesh healthText;
    [SerializeField]
    private GameObject hitEffect;

    protected UnityArmatureComponent _armatureComponent;
    protected DragonBones.Animation animator;
    protected Collider2D charCollider;

    /// <summary>
    /// once is set by Remove and blocks every later move, attack and hit; canMove stays false from
    /// the first stop until Create; collidingWithMainChar picks the current attack's target.
    /// </summary>
    protected bool canMove, paused, freez, once, collidingWithMainChar;
    protected Vector2 mainCharPos;
    protected List<INPCCharacter> npcColliders;

    private int giveAway, giveAwayCount;
    private bool reachedStop;

    public int Id
    {
        get { return id; }
    }

    /// <summary>
    /// Meant to run after Instantiate, as EnemyManager does; it resets once, reachedStop and
    /// canMove, and moreHealth adds to the serialized health, so 10 plus 5 gives 15.
    /// </summary>
    public virtual void Create(int DeadWeaponGiveAwayName = 0, int DeadWeaponGivAwayCount = 0,
        double moreHealth = 0, string version = "", bool positionOverride = false)
    {
        giveAway = DeadWeaponGiveAwayName;
        giveAwayCount = DeadWeaponGivAwayCount;
        health += moreHealth;
        walkState = version + walkState;
        attackState = version + attackState;
        deathState = version + deathState;

        if (!positionOverride)
        {
            // Unless positionOverride is set, the enemy starts at x 10 with its y moved by up to
            // 0.2 either way.
            transform.position = new Vector3(SpawnX, transform.position.y + Random.Range(-0.2f, 0.2f), transform.position.z);
        }

        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            mainCharPos = player.transform.position;
        }

        charCollider = GetComponent<Collider2D>();
        charCollider.enabled = true;
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        // EnemyManager raises sortingOrder before each spawn, so the third enemy of a level gets
        // 3.
        _armatureComponent.sortingOrder = EnemyManager.Instance.sortingOrder;
        animator = _armatureComponent.armature.animation;
        if (!_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
        {
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        CardFoundHandler.GAME_PAUSED += OnCardFoundHandler;
        Penguin.PenguinFreezed += OnPenguinFreezed;

        once = false;
        reachedStop = false;
        canMove = true;
        animator.Play(walkState);
        ShowHealth();
    }

    private void Update()
    {
        FlyUpdate();
    }

    /// <summary>
    /// The per-frame move: left by speed (right when speed is negative), never past stopAt. The
    /// first time it stands at stopAt it starts attacking.
    /// </summary>
    protected virtual void FlyUpdate()
    {
        if (paused || !canMove || once)
        {
            return;
        }
        // Example: speed 1.5 and a frame of 0.02 s give a step of 0.03; while frozen with a
        // divider of 3 it is 0.01.
        var step = speed * Time.deltaTime;
        if (freez)
        {
            step /= freezDivider;
        }
        var position = transform.position;
        position.x -= step;
        // From x -3.99 a step of 0.03 would reach -4.02, so x is set to stopAt (-4 by default) and
        // the enemy stands exactly there.
        if (position.x < stopAt)
        {
            position.x = stopAt;
        }
        transform.position = position;

        if (!reachedStop && position.x <= stopAt)
        {
            reachedStop = true;
            canMove = false;
            CancelInvoke("Attack");
            Attack();
        }
    }

    /// <summary>
    /// Plays the attack once; its end hits the target (AnimationEventHandler).
    /// </summary>
    protected virtual void Attack()
    {
        if (once)
        {
            return;
        }
        // While paused no animation starts; Attack tries again after interval seconds until the
        // pause ends.
        if (paused)
        {
            Invoke("Attack", interval);
            return;
        }
        canMove = false;
        FindTargets();
        if (attackSound != null)
        {
            SFXManager.Instance.PlaySound(attackSound);
        }
        // Plays the attack one time; its LOOP_COMPLETE reaches AnimationEventHandler, so hits come
        // one animation plus interval seconds apart.
        animator.Play(attackState, 1);
    }

    private void FindTargets()
    {
        // A new list each attack: targets are fixed when the attack starts and hit when its
        // animation ends.
        npcColliders = new List<INPCCharacter>();
        foreach (var npc in GameObject.FindGameObjectsWithTag("NPC"))
        {
            if (Vector2.Distance(transform.position, npc.transform.position) <= NpcReach)
            {
                npcColliders.Add(npc.GetComponent<INPCCharacter>());
            }
        }
        // With no NPC in reach the main character is the target; with one or more, only those NPCs
        // are.
        collidingWithMainChar = npcColliders.Count == 0;
    }

    protected virtual void publishEvent(IEnemyCharacter enemy)
    {
        if (collidingWithMainChar)
        {
            DispatchToMain(enemy);
        }
        else
        {
            DispatchToNPC(enemy);
        }
    }

    protected void DispatchToMain(IEnemyCharacter enemy)
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            player.GetComponent<MainChar>().TakeDamage(damage);
        }
    }

    protected void DispatchToNPC(IEnemyCharacter enemy)
    {
        if (npcColliders == null)
        {
            return;
        }
        foreach (var npc in npcColliders)
        {
            npc.TakeDamage(damage);
        }
        npcColliders.Clear();
    }

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == attackState)
                {
                    // If the enemy died during the attack animation, no damage is dealt and no
                    // next attack is scheduled.
                    if (!once)
                    {
                        publishEvent(this);
                        Invoke("Attack", interval);
                    }
                }
                else if (eventObject.animationState.name == deathState)
                {
                    // Until this point the dying enemy is still a child that EnemyManager counts.
                    RemoveGameObject();
                }
                break;
        }
    }

    /// <summary>
    /// Every live enemy is open to hits here: its collider is on from Create until Remove.
    /// </summary>
    public void EnableForHit()
    {
    }

    public virtual void HitEnemy(Weapon weapon)
    {
        if (once)
        {
            return;
        }
        // Example: health 10 hit by damage 4 goes to 6, then 2, then -2, and the third hit calls
        // Remove.
        health -= weapon.Damage;
        ShowHealth();
        if (health <= 0)
        {
            Remove();
        }
    }

    public void ShowEffect(bool show)
    {
        if (hitEffect != null)
        {
            hitEffect.SetActive(show);
        }
    }

    private void ShowHealth()
    {
        if (healthText != null)
        {
            // Rounds up and stops at zero: 2.3 shows "3", -2 shows "0".
            healthText.text = System.Math.Max(0, System.Math.Ceiling(health)).ToString();
        }
    }

    protected virtual void Remove()
    {
        // once makes Remove act a single time, so Killed and its give-away come only once even if
        // several hits land together.
        if (!once)
        {
            once = true;
            canMove = false;
            CancelInvoke("Attack");
            charCollider.enabled = false;
            DispatchKilledEvent();
            if (animator != null && !string.IsNullOrEmpty(deathState))
            {
                if (deathSound != null)
                {
                    SFXManager.Instance.PlaySound(deathSound);
                }
                animator.Play(deathState, 1);
            }
            else
            {
                RemoveGameObject();
            }
        }
    }

    protected virtual void RemoveGameObject()
    {
        Destroy(gameObject);
    }

    protected void DispatchKilledEvent()
    {
        if (Killed != null)
        {
            Killed(this, giveAway, giveAwayCount);
        }
    }

    private void OnGamePausedHandler()
    {
        paused = true;
        UpdateTimeScale();
    }

    private void OnGameUnPausedHandler()
    {
        paused = false;
        UpdateTimeScale();
    }

    private void OnCardFoundHandler(bool pause)
    {
        paused = pause;
        UpdateTimeScale();
    }

    private void OnPenguinFreezed(bool freez)
    {
        this.freez = freez;
        UpdateTimeScale();
    }

    private void UpdateTimeScale()
    {
        if (animator != null)
        {
            // Paused wins over frozen: paused gives 0, frozen with a divider of 3 gives about
            // 0.33, otherwise 1.
            animator.timeScale = paused ? 0f : (freez ? 1f / freezDivider : 1f);
        }
    }

    /// <summary>
    /// The events are static, so each handler added in Create is taken off here; otherwise they
    /// would keep calling into a destroyed enemy.
    /// </summary>
    protected virtual void OnDestroy()
    {
        CancelInvoke("Attack");
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        CardFoundHandler.GAME_PAUSED -= OnCardFoundHandler;
        Penguin.PenguinFreezed -= OnPenguinFreezed;
    }
}
