/*
 * Pools every Character under this object and hands them out to waves. Awake gathers the
 * characters and scene markers, Start puts every one into sleepingNpcs, SpawnNpc moves one into
 * activeNpcs and places it, and OnFinishedBlinking moves it back. The NPCs themselves report
 * attacks through the OnNotify messages. Those timestamps drive CanAttackPlayer and
 * CanAttackPianist, and EnemiesOnPlayerCount limits how many can target the player. Every frame it
 * also sends each active NPC a sideways separation factor, and it counts girls that escape: the
 * second one out sets the girls game over.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NPCsManager : MonoBehaviour
{
	/// <summary>
	/// Filled with inactive children too, so the pool also holds NPCs that start disabled.
	/// </summary>
	protected Character[] npcs;
	protected List<Character> activeNpcs;
    public List<Character> ActiveNpcs{
        get{return activeNpcs;}
    }
	protected List<Character> sleepingNpcs;

    public struct EntrancePositions{
        public Vector3 entranceDoorCenter;
        public Vector3 entranceDoorLeft;
        public Vector3 entranceDoorRight;
        public Vector3 entranceLeft;
        public Vector3 entranceRight;
    }
    protected EntrancePositions entrancePositionsData;
    public EntrancePositions EntrancePositionsData{
        get{return entrancePositionsData;}
    }
	protected NPCsWaves npcWaves;

    protected SAB2_GameManager gameManager;
    protected SAB2_Interface interfaces;

    /// <summary>
    /// Deactivates every pooled NPC but leaves both lists as they are.
    /// </summary>
    public void StartSpawning(){
        foreach(Character npc in npcs){
            npc.gameObject.SetActiveRecursively( false );
        }
    }

	# region Attacks delays behaviour

	/// <summary>
	/// The -1 starting values mean the two-second checks below return true only after the master
	/// clock passes 1 s.
	/// </summary>
	protected float lastAttackToPlayerTime = -1f;
	protected float lastAttackToPianistTime = -1f;
    protected float lastBossAttackFinishTime = -1;

    public bool CanAttackPlayer(Character whoIsAsking){
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;

        if(whoIsAsking.IsBigBoss){
            // 3.8 - 1.6 gives a 2.2 s cooldown after OnNotifyBossFinishedAttack. Bosses skip the
            // shared player timer entirely.
            float timeSinceLastBossAttackFinish = 3.8f-1.6f;
            Debug.Log("IS ASKING BOSS" + (currentTime-lastBossAttackFinishTime));
            return currentTime - lastBossAttackFinishTime > timeSinceLastBossAttackFinish;
        }

		float timeSinceLastAttack = 2.0f;

		// One timestamp for all NPCs, so any attack on the player blocks every non-boss for 2 s.
		return currentTime - lastAttackToPlayerTime > timeSinceLastAttack;
	}

    public bool CanAttackPianist(){
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
		float timeSinceLastAttack = 2.0f;
		return currentTime - lastAttackToPianistTime > timeSinceLastAttack;
	}

    public int EnemiesOnPlayerCount(){
        int count = 0;
        foreach(Character npc in activeNpcs){
            if(npc.IsDead || npc.IsEntrance) continue;
            if(npc.NPC_AI_Behaviour.CurrentTarget!=null && npc.NPC_AI_Behaviour.CurrentTarget.IsHumanPlayer){
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Bosses are always allowed. Others pass while the count is at most 3, so with three NPCs
    /// already on the player the asker may still join.
    /// </summary>
    public bool CanTargetPlayer(Character whoIsAsking){
        if(whoIsAsking.IsBigBoss){
            // tenemos que atacar al player!
            return true;
        }
        float maxweight = 3.0f;
        return EnemiesOnPlayerCount() <= maxweight;
    }

	# endregion

	# region Spawing behaviour

    protected Target pianistTarget;
    public Target PianistTarget{
        get{return pianistTarget;}
        set{pianistTarget = value;}
    }

    protected GameObject playerGO;
    protected Character playerChar;

    public Target GetAGirlEscapeTarget(){
        // Flips before choosing: the first call returns the right target, the second the left one,
        // and so on.
        prevGirlExitRequestLeft = !prevGirlExitRequestLeft;
        Debug.Log("request"+prevGirlExitRequestLeft);
        if(prevGirlExitRequestLeft){
            return girlsEscapeRightTarget;
        }else{
            return girlsEscapeLeftTarget;
        }
    }

    public Target GetAGirlTarget(Character whoIsAking){
        Target output = null;

        List<Character> girlCandidates = new List<Character>();

        foreach(Character npc in activeNpcs){
            if(!npc.IsGirl || npc.IsGrabbed) continue;
            girlCandidates.Add(npc);
        }

        if(girlCandidates.Count>0){
            // Range(0, 1000) gives 0..999, and the modulo maps it to a candidate index. The method
            // returns null when every active girl is grabbed or there are none.
            output = girlCandidates[UnityEngine.Random.Range(0, 1000) % girlCandidates.Count].GetComponent<Target>();
        }

        return output;
    }

    void UpdateNpcSeparation(){

        foreach(Character npc in activeNpcs){
			// Dead, entering, heavy-hit-safe, girl and grabbing NPCs get a factor of 0, which
			// clears any push left from earlier frames.
			if(npc.IsDead || npc.IsEntrance || npc.IsHeavyHitSafe || npc.IsGirl || npc.IsGrabbingAGirl){
				npc.SendMessage("OnNpcSeparation", 0.0f, SendMessageOptions.DontRequireReceiver);
				continue;
			}

            float sphereRad = 0.5f;
            if(npc.IsBigBoss){
                sphereRad = 0.75f;
            }
			Collider[] collidersIn = Physics.OverlapSphere(npc.transform.position, sphereRad);
			
            float factor = 0.0f;
            // NPCs in the water states also get 0. This check runs after the overlap query, whose
            // result is then unused.
            if(npc.JumpingInWaterpost||npc.GetComponent<BaseAnimations>().IsWaterReturn()){
                npc.SendMessage("OnNpcSeparation", factor, SendMessageOptions.DontRequireReceiver);
                continue;
            }

			foreach(Collider collider in collidersIn){
                // Skips the NPC's own collider, triggers and colliders whose names mark the piano,
                // ground, blockers or the player. A girl collider is skipped only when this NPC is
                // not grabbing one.
                if((collider.name.Contains("GirllllGO") && !npc.IsGrabbingAGirl) 
                    || collider.name.Contains("piano") || collider.name.Contains("Ground") 
                    || collider.name.Contains("AIPatchBlocker") || collider == npc.collider 
                    || collider.name.Contains("Player") || collider.isTrigger)
				continue;
                else{
					Vector3 world = collider.transform.position - npc.transform.position;
					float localX = Vector3.Dot(npc.transform.right, world);
					// Adds a push along the NPC's local right axis that is larger for closer
					// neighbours. A neighbour 0.3 units to the right adds +0.7 and one 0.3 to the
					// left adds -0.7, so the two cancel. Positions are transform centres, so
					// beyond 1 unit the term changes sign.
					factor += UnityEngine.Mathf.Sign(localX) * ( 1.0f - UnityEngine.Mathf.Abs(localX));
				}
            }

			npc.SendMessage("OnNpcSeparation", factor, SendMessageOptions.DontRequireReceiver);
        }

    }

	/// <summary>
	/// Returns null when the pool is empty or when no sleeping NPC fits. Boss and girl classes need
	/// a sleeping NPC with the matching tag; every other class takes the first Untagged one.
	/// </summary>
	public Character SpawnNpc(NPCsWaves.WaveItem waveItem){

		int sleepingCount = sleepingNpcs.Count;
		if(sleepingCount == 0){
			return null;
		}

		int index = 0;

        string tag = null;
        switch(waveItem.clazz){
        case Character.CharacterClasses.BossFinal:
            tag = "BossFinal";
            break;
        case Character.CharacterClasses.BossIndian:
            tag = "BossIndian";
            break;
        case Character.CharacterClasses.BossJailer:
            tag = "BossJailer";
            break;
        case Character.CharacterClasses.Girl:
            tag = "Girl";
            break;
        }

        if(tag!=null){
            for(; index < sleepingCount; index++){
                if(sleepingNpcs[index].gameObject.tag == tag){
                    break;
                }
            }
            if(index == sleepingCount)return null;
        }else{
            for(; index < sleepingCount; index++){
                if("Untagged" == sleepingNpcs[index].gameObject.tag){
                    break;
                }
            }
            if(index == sleepingCount)return null;
        }

		Character output = sleepingNpcs[index];

		sleepingNpcs.RemoveAt(index);
		activeNpcs.Add(output);

		// The NPC is activated before Setup configures it for the wave's class.
		output.gameObject.SetActiveRecursively(true);
        output.Setup(waveItem.clazz);
				
        output.NPC_AI_Behaviour.StartAITarget = waveItem.target;
        output.NPC_AI_Behaviour.StartAIItemAction = waveItem.itemAction;
        
        // Spawns with killCount 0 get activateTime 16, 17, 18 and so on, in spawn order. Others
        // get 16 plus (0..999 % 6), which gives 16 to 21.
        if(waveItem.killCount==0){
            output.NPC_AI_Behaviour.activateTime = 16 + startCounter;
            startCounter++;
        }else{
            output.NPC_AI_Behaviour.activateTime = 16 + UnityEngine.Random.Range(0, 1000) % 6 * 1.0f;
        }

		switch(waveItem.spawnPos){
		case NPCsWaves.AiSpawnPosition.World:
			output.transform.position = waveItem.pos;
			output.SendMessage("OnIdle");
			break;
		case NPCsWaves.AiSpawnPosition.Fake:
            // Fake spawns ignore waveItem.pos. With the player's x above 8 the NPC starts at the
            // left entrance, otherwise at the right one.
            if(playerGO.transform.position.x>8){
                output.transform.position = entrancePositionsData.entranceLeft;
            }
            else{
                output.transform.position = entrancePositionsData.entranceRight;
            }
			output.SendMessage("OnIdle");
			break;
		case NPCsWaves.AiSpawnPosition.Door:
			// Door spawns get no position here, so startPosition below records wherever the object
			// is after OnEntrance returns.
			output.SendMessage("OnEntrance");
			break;
		}

        output.startPosition = output.transform.position;

		return output;
	}

	# endregion

    /// <summary>
    /// The five entrance tags must exist, or the .transform access throws. The escape targets are
    /// optional and stay null when their tags are missing.
    /// </summary>
    void Awake(){
        npcs = gameObject.GetComponentsInChildren<Character>(true);
        activeNpcs = new List<Character>(npcs.Length);
        sleepingNpcs = new List<Character>(npcs.Length);

        playerGO = GameObject.FindGameObjectWithTag("Player");
        playerChar = playerGO.GetComponent<Character>();

        entrancePositionsData = new EntrancePositions();
        entrancePositionsData.entranceDoorCenter = GameObject.FindGameObjectWithTag("EntranceDoorCenter").transform.position;
        entrancePositionsData.entranceDoorLeft = GameObject.FindGameObjectWithTag("EntranceDoorLeft").transform.position;
        entrancePositionsData.entranceDoorRight = GameObject.FindGameObjectWithTag("EntranceDoorRight").transform.position;
        entrancePositionsData.entranceLeft = GameObject.FindGameObjectWithTag("EntranceLeft").transform.position;
        entrancePositionsData.entranceRight = GameObject.FindGameObjectWithTag("EntranceRight").transform.position;

		npcWaves = GetComponent<NPCsWaves>();
        GameObject tempgo;
        tempgo = GameObject.FindGameObjectWithTag("GirlEscapeLeft");
        if(tempgo!=null){
            girlsEscapeLeftTarget = tempgo.GetComponent<Target>();    
        }
        

        tempgo = GameObject.FindGameObjectWithTag("GirlEscapeRight");
        if(tempgo!=null){
            girlsEscapeRightTarget = tempgo.GetComponent<Target>();   
        }
                
    }

	/// <summary>
	/// Only now is the pool filled, so SpawnNpc called before Start returns null.
	/// </summary>
	void Start(){
		foreach(Character npc in npcs){
			sleepingNpcs.Add( npc );
		}

        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<SAB2_GameManager>();
        interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<SAB2_Interface>();

	}

    #region Girls stuff

    /// <summary>
    /// Grows once per killCount-0 spawn to stagger their activateTime.
    /// </summary>
    protected int startCounter = 0;
    protected int girlsOut=0;
    public int GirlsOut{
        get{return girlsOut;}
    }
    public bool girlsExitLeft=false;
    protected bool prevGirlExitRequestLeft = false;
    Target girlsEscapeLeftTarget;
    Target girlsEscapeRightTarget;

    /// <summary>
    /// Counts girls that are grabbed but not yet out.
    /// </summary>
    int HowManyGirlsGrabbed(){
        int count = 0;
        foreach(Character npc in activeNpcs){
            if(npc.IsGirl && npc.IsGrabbed && !npc.girlIsOut){
                count++;
            }
        }
        return count;
    }

    void OnGirlBeingGrabbed(){
        // Fires the interface only on the change from no grabbed girls to one.
        if(HowManyGirlsGrabbed()==1){
            interfaces.SendMessage("GirlBeingGrabbed");
        }
    }

    void OnGirlFreed(){
        // Fires only once no grabbed girl is left.
        if(HowManyGirlsGrabbed()==0){
            interfaces.SendMessage("GirlFreed");
        }
    }

    void OnOneGirlOut(Vector3 pos){
        girlsOut++;

        // The second girl out ends the game. girlsExitLeft records whether she left at x below 5,
        // and the game-over type is set and broadcast only if none is set yet.
        if(girlsOut>=2){
            Debug.Log("game over");
            girlsExitLeft = pos.x<5;
            if(gameManager.GameOverType == SAB2_GameManager.GameOverTypes.None){
				gameManager.GetComponent<SAB2_GameManager>().GameOverType = SAB2_GameManager.GameOverTypes.GirlsDead;
				LevelRoot.Instance.BroadcastMessage("OnGirlsGameOver");
            }
        }else{
            interfaces.SendMessage("FirstGirlOut");
            OnGirlFreed();
			// After the first girl is out, if the waves report the last item, an extra cowboy is
			// spawned at a Fake entrance and told to target the player.
			if(npcWaves.CheckIsLast()){
                Debug.Log("last guy");
				NPCsWaves.WaveItem lateCowboyItem = new NPCsWaves.WaveItem(
					Character.CharacterClasses.Cowboy,
					NPCsWaves.AiSpawnPosition.Fake,
					new Vector3(4.205655f,0,-2.806522f),
					NPCsWaves.AiTarget.Player,NPCsWaves.AiItemAction.None,1);
				SpawnNpc(lateCowboyItem);
			}
        }
    }



    #endregion

    #region  Scene Tragedy events

    /// <summary>
    /// Hides the fighters but keeps the pianist, the girls and their grabbers visible; both lists
    /// stay unchanged.
    /// </summary>
    void OnGirlsGameOver(){
        foreach(Character npc in activeNpcs){
            if(npc.IsPianist || npc.IsGirl || npc.IsGrabbingAGirl) continue;
            npc.gameObject.SetActiveRecursively(false);
        }
    }

    void OnPianistIsDead(){
        foreach(Character npc in activeNpcs){
            if(npc.IsPianist) continue;
            npc.gameObject.SetActiveRecursively(false);
        }
    }

    void OnExitGame(){
        foreach(Character npc in activeNpcs){
            if(npc.IsPianist) continue;
            npc.gameObject.SetActiveRecursively(false);
        }
    }

    #endregion

    #region General events

    void OnNotifyAttackPlayer(){
        lastAttackToPlayerTime = TimeManager.Instance.MasterSource.TotalTime;
    }

    void OnNotifyAttackPianist(){
        lastAttackToPianistTime = TimeManager.Instance.MasterSource.TotalTime;
    }

    void OnNotifyBossFinishedAttack(){
        lastBossAttackFinishTime = TimeManager.Instance.MasterSource.TotalTime;
    }

    /// <summary>
    /// Briefly reactivates the NPC so the broadcast reaches it, then deactivates it and moves it
    /// from the active list back to the sleeping pool.
    /// </summary>
    void OnFinishedBlinking(GameObject npcGo){
        npcGo.SetActiveRecursively(true);
        Character ch = npcGo.GetComponent<Character>();

        npcGo.BroadcastMessage("DeadCharacterFinishedBlinking",npcGo,SendMessageOptions.DontRequireReceiver);
        npcGo.SetActiveRecursively(false);
        activeNpcs.Remove(ch);
        sleepingNpcs.Add(ch);
    }

    void Update(){
        UpdateNpcSeparation();
    }

    #endregion
}
