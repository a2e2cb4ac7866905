/*
 * Runs one round of play and the shared foreground and house animations. Awake hides the object
 * and subscribes to enemy, boss and penguin events. StartRound shows it, loads NPC, weapon, enemy
 * and player data in that order, then spawns the player. Start runs once the object is first
 * active; it caches both DragonBones animations and listens for loop completion on the front
 * armature. A kamikaze blast or final wave plays the drop state on both armatures, and completed
 * loops step drop to breeze, then breeze back to normal.
 */
using System;
using DragonBones;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameInit : MonoBehaviour
{
    [SerializeField]
    private MainChar mainChar;

    [SerializeField]
    private RootUI rootUI;

    [SerializeField]
    private UnityArmatureComponent _frontArmatureComponent;
    [SerializeField]
    private UnityArmatureComponent _houseArmatureComponent;
    [SerializeField]
    protected DragonBones.Animation _frontAnimator;
    [SerializeField]
    protected DragonBones.Animation _backAnimator;

    [SerializeField]
    private GameObject staticObjects;

    [SerializeField]
    private ParticleSystem particle;
    [SerializeField, Header("forground animation states")]
    String normal = "Normal", kamakazee = "Kamikazi_Drop", breez = "Breeze";

    private void Awake()
    {
        // Starting hidden means Start does not run until StartRound activates the object, while
        // the static event subscriptions below already take effect.
        this.gameObject.SetActive(false);
        KamikazeBee.BlastEvent += OnKamakazeBeeBlastHandler;
        EnemyManager.FinalWave += OnFinalWaveGenerated;
        EnemyManager.BossGenerated += OnFinalWaveGenerated;
        Penguin.PenguinFreezed += OnPenguineFreez;
    }

    private void Start()
    {
        // The animators are read here rather than in Awake, so handlers that fire before the first
        // activation find them null and must check.
        _frontAnimator = _frontArmatureComponent.armature.animation;
        _backAnimator = _houseArmatureComponent.armature.animation;
        // Registers only if the armature has no loop-complete listener yet, so the handler is not
        // added twice.
        if (!_frontArmatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
        {
            _frontArmatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        _frontAnimator.Play(normal);
        _backAnimator.Play(normal);
    }

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        // Only loop completions of the front armature arrive here, and its state name drives both
        // armatures. With the default names, Kamikazi_Drop finishing plays Breeze on both, Breeze
        // finishing returns both to Normal, and Normal finishing changes nothing.
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == kamakazee)
                {
                    _frontAnimator.Play(breez);
                    _backAnimator.Play(breez);
                }
                else if (eventObject.animationState.name == breez)
                {
                    _frontAnimator.Play(normal);
                    _backAnimator.Play(normal);
                }
                break;
        }

    }

    private void OnKamakazeBeeBlastHandler(List<GameObject> myChars)
    {
        // A null or empty list is ignored, so no drop animation plays without hit characters.
        if (myChars == null || myChars.Count == 0) return;
        foreach (var item in myChars)
        {
            // Each hit enemy shows its effect at once; the coroutine below turns it off 0.4 s
            // later, skipping objects destroyed in between.
            item.GetComponent<IEnemyCharacter>().ShowEffect(true);
        }
        _frontAnimator.Play(kamakazee);
        _backAnimator.Play(kamakazee);

        StopCoroutine(ShowEffect(myChars));
        StartCoroutine(ShowEffect(myChars));
    }

    IEnumerator ShowEffect(List<GameObject> myChars)
    {
        yield return new WaitForSeconds(0.4f);
        foreach (var item in myChars)
        {
            if (item != null)
            {
                item.GetComponent<IEnemyCharacter>().ShowEffect(false);
            }
        }
    }

    /// <summary>
    /// Shared by FinalWave and BossGenerated, and the flag is ignored. The null checks cover events
    /// raised before Start has cached the animators.
    /// </summary>
    private void OnFinalWaveGenerated(bool generated)
    {
        if (_frontAnimator != null)
        {
            _frontAnimator.Play(kamakazee);
        }
        if (_backAnimator != null)
        {
            _backAnimator.Play(kamakazee);
        }
    }


    public void StartRound()
    {
        this.gameObject.SetActive(true);
        if (staticObjects != null) staticObjects.SetActive(true);
        // NPC and enemy data are parsed for RootUI.selectedLevel, so that value must be set before
        // StartRound.
        InitializeNpcData();
        InitializeWeaponsData();
        InitializeEnemyData();
        InitializePlayerData();
        if (rootUI != null)
        {
            rootUI.ShowRoundInfo();
            rootUI.ResetParticleState();
        }
        if (particle != null) particle.Stop();
    }

    private void OnPenguineFreez(bool freez)
    {
        rootUI.ShowParticles(freez);
        if (freez)
        {
            particle.Play();
        }
        else
        {
            particle.Stop();
        }
    }

    void InitializePlayerData()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        print("starting round with player " + (player == null));
        // Each round spawns a fresh copy of the serialized prefab; the MainChar property below
        // returns the prefab reference, not this copy.
        var m = Instantiate(mainChar);
        m.gameInit = this;
        m.Initialize();
    }

    void InitializeWeaponsData()
    {
        WeaponsManager.Instance.ParseData();
    }

    void InitializeEnemyData()
    {
        EnemyManager.Instance.ParseData(RootUI.selectedLevel);
    }

    void InitializeNpcData()
    {
        NPCManager.Instance.ParseData(RootUI.selectedLevel);
    }

    public void showFlashBack(bool block = false)
    {
        rootUI.ShowFlashBack(block);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public MainChar MainChar
    {
        get
        {
            return this.mainChar;
        }
    }

    private void OnDestroy()
    {
        KamikazeBee.BlastEvent -= OnKamakazeBeeBlastHandler;
        EnemyManager.FinalWave -= OnFinalWaveGenerated;
        EnemyManager.BossGenerated -= OnFinalWaveGenerated;
        Penguin.PenguinFreezed -= OnPenguineFreez;
    }
}
