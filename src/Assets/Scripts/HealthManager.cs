/*
 * Tracks health for the player, the pianist or an enemy character, and reacts to hits, bonuses and
 * game events sent as Unity messages. OnNotifyHitHealthBar turns a hit into damage using rules
 * that depend on who was hit and who hit, then clamps health to between 0 and the maximum. Enemies
 * get an on-screen bar MovieClip, which Start creates, Update moves and HideEnergyBar removes. The
 * player and the pianist broadcast their health through LevelRoot instead, and Update drains a
 * lagging "fake" value down to the real one after a delay. Start must run before any hit arrives,
 * because it sets isPlayer and character.
 */
using pumpkin.display;
using UnityEngine;

public class HealthManager : MonoBehaviour
{
    protected float maxHealthValue = 100;
    public float healthValue;
    /// <summary>
    /// This is a trailing copy of healthValue. After damage it is drained toward the real value by
    /// Update, and it is synced at once when health rises.
    /// </summary>
    public float fakeHealthValue = 100f;
    protected bool fakeBarMoving = false;

    /// <summary>
    /// The value -1 means no counted change yet, and Update needs a positive value before it starts
    /// draining.
    /// </summary>
    protected float lastHealthChangeTime = -1;
    /// <summary>
    /// These timestamps merge hits that land within 0.15 s of the last counted hit.
    /// </summary>
    protected float playerLastHitTime = -1;
    protected float pianistLastHitTime = -1;

    /// <summary>
    /// This is cleared by HideEnergyBar so that later hits cannot make the enemy bar visible again.
    /// </summary>
    protected bool energyBarEnable = true;

    public float barYOffset = -2f;
    public float fakeHealthDropDelay = 0.6f;
    public float fakeHealthDropSpeed = 10f;
    public float fakeHealthDropFactor = 0.2f;
    public int offsetZCamera = 1;

    protected SAB2_Interface interfaces = null;
    protected SAB2_GameManager gameManager = null;
    protected Character character = null;
    protected Camera mainCamera;


    protected bool isPlayer;

    protected MovieClip mcEnemyEnergyBar;
    protected MovieClip mcBar;

    /// <summary>
    /// Setting the maximum also refills current health to it.
    /// </summary>
    public int MaxHealthValue
    {
        set
        {
            maxHealthValue = value;
            healthValue = maxHealthValue;
        }
    }

    public float HealthValue
    {
        get
        {
            return healthValue;
        }
    }

    public float FakeHealtValue
    {
        get
        {
            return fakeHealthValue;
        }
    }

    public bool IsFakeBarMoving
    {
        get
        {
            return fakeBarMoving;
        }
    }

    /// <summary>
    /// This message, like the game-end messages below, hides the bar only for enemies, because only
    /// they own one.
    /// </summary>
    void OnFinished()
    {
        if ((!isPlayer) && (!character.IsPianist))
            HideEnergyBar();
    }

    void OnTimeout()
    {
        if ((!isPlayer) && (!character.IsPianist))
            HideEnergyBar();
    }

    void OnForceHideEnergyBar()
    {
        HideEnergyBar();
    }

    void OnPianistIsDead()
    {
        if ((!isPlayer) && (!character.IsPianist))
            HideEnergyBar();
    }

    void OnFinalSceneFinished()
    {
        if ((!isPlayer) && (!character.IsPianist))
            HideEnergyBar();
    }

    void OnGirlsGameOver()
    {
        if ((!isPlayer) && (!character.IsPianist))
            HideEnergyBar();
    }

    void OnPlayerDead()
    {
        if ((!isPlayer) && (!character.IsPianist))
            HideEnergyBar();
    }

    /// <summary>
    /// A MedKit adds 25 points, clamped to the maximum; for example, 90 becomes 115 and is then
    /// clamped to 100.
    /// </summary>
    void OnBonusHit(Bonus.BonusObject bonusHit)
    {
        if (isPlayer && (bonusHit.type == Bonus.BonusTypes.MedKit))
        {
            // restauramos el 25% de la barra
            healthValue += 25;
            healthValue = Mathf.Clamp(healthValue, 0, maxHealthValue);
            // Health goes out scaled by 0.01, so 75 is sent as 0.75.
            LevelRoot.Instance.BroadcastMessage("OnHealthChanged", healthValue * 0.01f, SendMessageOptions.DontRequireReceiver);
            LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth", SendMessageOptions.DontRequireReceiver);
            fakeHealthValue = healthValue;
        }
    }

    void OnNotifyHitHealthBar(MovelistManager.HitData hitData)
    {
        float damage = hitData.moveData.damage;
        float now = TimeManager.Instance.MasterSource.TotalTime;

        if (isPlayer)
        {
            // Player hits within 0.15 s of the last counted one skip the level table and keep the
            // move's own damage.
            if ((now - playerLastHitTime) > 0.15)
            {
                playerLastHitTime = now;

                // Each listed level replaces the move's damage with a flat value. Unlisted levels
                // keep the move's damage, and in level_5 a hit with no hitter deals 20.
                switch (Application.loadedLevelName)
                {
                    case "level_1":
                        damage = 6;
                        break;
                    case "level_2":
                        damage = 7;
                        break;
                    case "level_3":
                        damage = 8;
                        break;
                    case "level_4":
                        damage = 9;
                        break;
                    case "level_5":
                        damage = 10;
                        if (hitData.hitByWho == null)
                        {
                            damage = 20;
                        }
                        break;
                    case "level_6":
                        damage = 11;
                        break;
                    case "level_7":
                        damage = 12;
                        break;
                }
                /* si me disparan los chicarrones, pupa extra pa mi */
                if ((hitData.hitByWho != null) && (hitData.hitByWho.IsBigBoss))
                {
                    // For example, a big boss hit in level_3 deals 8 + 5 = 13.
                    damage += 5;
                }
            }
            // Outside the Running state, any hit on the player deals 100, including hits inside
            // the 0.15 s window.
            if (gameManager.GameState!=SAB2_GameManager.GameStates.Running)
            {
                damage = 100;
            }
        }
        else if (character.IsPianist)
        {
            /* si me pegan en 0.15 segundos, lo trato como uno solo */
            if ((now - pianistLastHitTime) > 0.15)
            {
                // The pianist loses a flat 9 per counted hit, whatever the move.
                damage = 9;
                pianistLastHitTime = now;
            }
            else
            {
                damage = 0;
            }
        }
        /* si llegaron de una fuente distinta al player, solo nos afectan
            * los objetos que nos lancen */
        else if (hitData.hitByWho == null)
        {
            // The lines below apply to enemies hit without a known hitter.
            damage = 0;
        }
        else if (!hitData.hitByWho.IsHumanPlayer)
        {
            damage = 0;
            // Only NPC-thrown objects hurt an enemy here. At 21 health such a hit leaves 1, and at
            // 20 it deals nothing, so a throw never drops an enemy to 0.
            if ((hitData.moveData.moveType == MovelistManager.MoveTypes.NPCThrowBigObject) ||
                (hitData.moveData.moveType == MovelistManager.MoveTypes.NPCThrowSmallObject))
            {
                damage = 20;
                /* con la vida a 20 o menos, no me afecta */
                if (healthValue <= damage)
                {
                    damage = 0;
                }
            }
        }

        // Damage from a human hitter on an enemy is the move's raw damage, and a negative value
        // heals before the clamp.
        healthValue -= damage;
        healthValue = Mathf.Clamp(healthValue, 0, maxHealthValue);

        if ((!isPlayer) && (!character.IsPianist))
        {
            // The bar shows only when the enemy is hurt but alive and the bar has not been hidden.
            mcEnemyEnergyBar.visible = (healthValue < maxHealthValue) && (healthValue > 0) && energyBarEnable;
            // The fill is the health fraction; for example, 40 out of 100 gives 0.4.
            mcBar.scaleX = healthValue / maxHealthValue;
        }
        else if (isPlayer)
        {
            /* si me curan, sincronizo la barra inmediatamente */
            if (hitData.moveData.damage<0)
            {
                fakeHealthValue = healthValue;
                LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth", SendMessageOptions.DontRequireReceiver);
            }
            fakeBarMoving = false;
            // Each hit restarts the delay before the fake bar starts draining.
            lastHealthChangeTime = now;
            LevelRoot.Instance.BroadcastMessage("OnHealthChanged", healthValue * 0.01f, SendMessageOptions.DontRequireReceiver);
            // Full and empty are announced with separate messages after the change.
            if (healthValue >= maxHealthValue)
                LevelRoot.Instance.BroadcastMessage("OnMaxHealth", SendMessageOptions.DontRequireReceiver);
            if (healthValue <= 0)
                LevelRoot.Instance.BroadcastMessage("OnEmptyHealth", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            /* si me curan, sincronizo la barra inmediatamente */
            if (hitData.moveData.damage < 0)
            {
                fakeHealthValue = healthValue;
                LevelRoot.Instance.BroadcastMessage("OnSyncFakeToPianistHealth", SendMessageOptions.DontRequireReceiver);
            }
            fakeBarMoving = false;
            lastHealthChangeTime = now;
            LevelRoot.Instance.BroadcastMessage("OnPianistHealthChanged", healthValue * 0.01f, SendMessageOptions.DontRequireReceiver);
            if (healthValue >= maxHealthValue)
                LevelRoot.Instance.BroadcastMessage("OnMaxPianistHealth", SendMessageOptions.DontRequireReceiver);
            if (healthValue <= 0)
                LevelRoot.Instance.BroadcastMessage("OnEmptyPianistHealth", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// This sets the value only: nothing is broadcast and neither bar is updated.
    /// </summary>
    void OnForceMaxHealth()
    {
        healthValue = maxHealthValue;
    }

    void OnForceMinHealth()
    {
        healthValue = 0;
    }

    void OnReset()
    {
        lastHealthChangeTime = -1;
        // Health and the fake value return to full; for enemies, the bar fill is also reset.
        healthValue = maxHealthValue;
        fakeHealthValue = maxHealthValue;
        fakeBarMoving = false;
        if ((!isPlayer) && (!character.IsPianist))
            InitEnergyBar();

    }

    void HideEnergyBar()
    {
        energyBarEnable = false;
        // The clip is removed from the overlay stage and energyBarEnable is cleared so hits leave
        // it hidden.
        MovieClipOverlayCameraBehaviour.instance.stage.removeChild(mcEnemyEnergyBar);
    }

    void CreateEnergyBar()
    {
        // The bar is built from the SWF symbol, and its fill child is the part that is scaled.
        mcEnemyEnergyBar = new MovieClip(SAB2_Interface.SWFPath + "mcEnemyEnergyBarClass");
        mcBar = mcEnemyEnergyBar.getChildByName<MovieClip>("mcEnemyBarFill");
        mcBar.scaleX = healthValue / maxHealthValue;
        // The bar starts hidden and appears once health drops below the maximum.
        mcEnemyEnergyBar.visible = false;
        MovieClipOverlayCameraBehaviour.instance.stage.addChild(mcEnemyEnergyBar);
        energyBarEnable = true;
    }

    void InitEnergyBar()
    {
        mcBar.scaleX = 1;
    }

    void UpdateEnergyBarPosition()
    {
        // Each frame the offset is picked by character type, overwriting the inspector value.
        if (character.IsBigBoss == true)
        {
            barYOffset = -2.43f;
        }
        else if (character.IsShaman== true)
        {
            barYOffset = 2.39f;
        }
        else
        {
            barYOffset = -2;
        }

        // The offset is subtracted on Y, so -2 places the point 2 units above the character, while
        // the shaman's 2.39 places it below.
        Vector3 worldToScreenPos = mainCamera.WorldToScreenPoint(gameObject.transform.position - new Vector3(0, barYOffset, 0));

        // A negative depth means the point is behind the camera.
        if (worldToScreenPos.z < 0)
        {
            mcEnemyEnergyBar.visible = false;
        }
        else
        {
            mcEnemyEnergyBar.visible = healthValue < maxHealthValue && healthValue > 0;
        }

        Vector2 position = worldToScreenPos;
        mcEnemyEnergyBar.x = position.x;
        // Screen y counts from the bottom, so it is flipped with Screen.height for the overlay
        // stage. The offset is added again here as a pixel shift.
        mcEnemyEnergyBar.y = Screen.height - position.y + barYOffset;
    }

    // Use this for initialization
    void Start()
    {
        healthValue = maxHealthValue;

        // Whether this is the player is decided by the "Player" tag. The other references are
        // looked up by tag and must exist when Start runs.
        isPlayer = (gameObject.tag == "Player");

        interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>();
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();
        character = gameObject.GetComponent<Character>();

        // Only enemies get a bar; the player and the pianist report health by broadcasts instead.
        if ((!isPlayer) && (!character.IsPianist))
        {
            CreateEnergyBar();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if ((!isPlayer) && (!character.IsPianist))
        {
            UpdateEnergyBarPosition();
        }
        else
        {
            // The fake value drains once fakeHealthDropDelay seconds have passed since the last
            // change and it is still above real health.
            float now = TimeManager.Instance.MasterSource.TotalTime;
            if ((lastHealthChangeTime > 0) &&
                ((now - lastHealthChangeTime) > fakeHealthDropDelay) &&
                (fakeHealthValue > healthValue))
            {
                fakeBarMoving = true;
                // The speed grows with the gap. With the defaults, fake 80 and health 50 give 10 +
                // 30 × 0.2 = 16 units per second.
                float speed = fakeHealthDropSpeed + (fakeHealthValue - healthValue) * fakeHealthDropFactor;
                fakeHealthValue = Mathf.MoveTowards(fakeHealthValue, healthValue, speed * TimeManager.Instance.MasterSource.DeltaTime);
                // MoveTowards does not overshoot, so this test catches the frame where the gap
                // closes.
                if (fakeHealthValue <= healthValue)
                {
                    /* si ya estamos a la altura, prevengamos que algun otro efecto haya cambiado la vida verdadera */
                    fakeHealthValue = healthValue;
                    if (isPlayer)
                    {
                        LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth", SendMessageOptions.DontRequireReceiver);
                    }
                    if (character.IsPianist)
                    {
                        LevelRoot.Instance.BroadcastMessage("OnSyncFakeToPianistHealth", SendMessageOptions.DontRequireReceiver);
                    }
                    fakeBarMoving = false;
                }
            }
            else
            {
                fakeBarMoving = false;
            }
        }
    }
}
