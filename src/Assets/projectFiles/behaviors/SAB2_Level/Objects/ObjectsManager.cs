/*
 * Tracks the SAB2_Object children placed under this transform and answers queries about them for
 * characters, players and NPCs. The children are split into bottles and everything else. Splash
 * and attack damage reach the objects as OnCrashed or OnNotifyHit messages. Awake builds the
 * lists, finds the path grid and caches the wall positions, and OnReset rebuilds the lists.
 * SAB2_Object calls back with OnObjectHasBeenGrabbed and CheckBottlesOnTables so that grabs and
 * crashes can knock over bottles standing nearby.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectsManager : MonoBehaviour {

	protected List<SAB2_Object> levelObjects;
	protected List<SAB2_Object> levelBottles;
	protected ObstacleGridComponent obstacleGridComponent;
	protected SAB2_GameManager gameManager;

	/// <summary>
	/// Level bounds read from tagged wall objects: x for the left and right walls, z for the top
	/// and bottom walls. A Solid flag is set when the wall's name contains "solid"; the bottom wall
	/// has no such flag.
	/// </summary>
	public struct WallData {
		public float leftX, rightX, topZ;
		public bool leftSolid, rightSolid, topSolid;
		public float bottomZ;
	}

	protected WallData wallDatas;
	
	/// <summary>
	/// WallData is a struct, so callers receive a copy and cannot change the cached bounds.
	/// </summary>
	public WallData WallDatas { get { return wallDatas; } }

	/// <summary>
	/// Returns a fresh copy, so callers can change it freely. It holds non-bottle objects in every
	/// state, not just idle ones.
	/// </summary>
	public List<SAB2_Object> GetActiveObjects(){
		return new List<SAB2_Object>(levelObjects);
	}

	/// <summary>
	/// Prefers the object whose horizontal direction makes the smallest angle with the character's
	/// facing, not the nearest one. Candidates must be idle, strictly closer than maxDistance and
	/// strictly under maxAngle. Any qualifying bottle wins outright when includeBottles is set. For
	/// example, with maxAngle 45, a bottle at 30° is returned even if a table sits at 10°.
	/// </summary>
	public SAB2_Object GetCloserActiveObjectInRange(float maxDistance, float maxAngle, Character character, bool includeBottles){
		SAB2_Object retObj = null;
		//searching for closer bottle
		if(includeBottles){
			float currentMaxAngle = maxAngle;
			foreach (var item in levelBottles) {
				if (item.objectState != SAB2_Object.ObjectStates.idle)
				{
					continue;
				}
				
				Vector3 currentObjDir = item.transform.position - character.transform.position;
				// Height is dropped, so only ground-plane distance and angle count.
				currentObjDir.y = 0;
				float currentAngle = Vector3.Angle(character.transform.forward, currentObjDir);
				float objDist = currentObjDir.magnitude;
				if(objDist < maxDistance && currentAngle < currentMaxAngle){
					retObj = item;
					currentMaxAngle = currentAngle;
				}
			}
			// Non-bottle objects are searched only when no bottle matched.
			if (retObj != null) {
				return retObj;
			}
		}
		//searching for closer objects
		float currentObjMaxAngle = maxAngle;
		// This angle limit starts again from maxAngle, independent of the bottle pass.
		foreach (var item in levelObjects) {
			if (item.objectState != SAB2_Object.ObjectStates.idle)
			{
				continue;
			}
			
			Vector3 currentObjDir = item.transform.position - character.transform.position;
			currentObjDir.y = 0;
			float currentAngle = Vector3.Angle(character.transform.forward, currentObjDir);
			float objDist = currentObjDir.magnitude;
			if(objDist < maxDistance && currentAngle < currentObjMaxAngle){
				retObj = item;
				currentObjMaxAngle = currentAngle;
			}
		}
		return retObj;

	}

	/// <summary>
	/// Vector3.Angle never exceeds 180, so the starting limit of 360 lets any idle bottle within
	/// range qualify. Among them, the one most in front of the character is picked.
	/// </summary>
	public SAB2_Object GetCloserBottle(float maxDistance, Character character){
		SAB2_Object retObj = null;
		float maxAngle = 360;

		foreach (var item in levelBottles) {
			if (item.objectState == SAB2_Object.ObjectStates.idle)
			{
				
				Vector3 currentObjDir = item.transform.position - character.transform.position;
				currentObjDir.y = 0;
				float currentAngle = Vector3.Angle(character.transform.forward, currentObjDir);
				float objDist = currentObjDir.magnitude;
				if(objDist < maxDistance && currentAngle < maxAngle){
					retObj = item;
					maxAngle = currentAngle;
				}
			}
		}
		return retObj;
	}
	/// <summary>
	/// Picks a random idle object, bottle or not, that no other NPC has reserved. Objects within
	/// 6.5 units horizontally are preferred, and farther ones are used only if none are near.
	/// Returns null when nothing is free.
	/// </summary>
	public SAB2_Object GetCloserObjectForNPC(Character npc){
		SAB2_Object retObj = null;
		Vector3 npcPosition = npc.transform.position;
		List<SAB2_Object> closerList = new List<SAB2_Object>();
		List<SAB2_Object> restOfObjects = new List<SAB2_Object>();
		
		foreach (var item in levelObjects) {
			if (item.objectState != SAB2_Object.ObjectStates.idle || item.AimedBy != null)
			{
				continue;
			}
			
			Vector3 currentObjPosition = npcPosition - item.transform.position;
			currentObjPosition.y = 0;
			float objDist = currentObjPosition.magnitude;
			if(objDist < 6.5f){
				closerList.Add(item);
			} else {
				restOfObjects.Add(item);
			}
		}
		
		foreach (var item in levelBottles) {
			if (item.objectState == SAB2_Object.ObjectStates.idle && item.AimedBy == null)
			{
				Vector3 currentObjPosition = npcPosition - item.transform.position;
				currentObjPosition.y = 0;
				float objDist = currentObjPosition.magnitude;
				if(objDist < 6.5f){
					closerList.Add(item);
				} else {
					restOfObjects.Add(item);
				}
			} 
		}
		
		if(closerList.Count > 0){
			// Random.Range with ints excludes the upper bound, giving 0 to 999; the modulo folds
			// that onto the list. For example, 3 near candidates give index 0, 1 or 2.
			int objIndex = Random.Range(0, 1000) % closerList.Count;
			retObj = closerList[objIndex];
		} else if (restOfObjects.Count > 0){
			int objIndex = Random.Range(0, 1000) % restOfObjects.Count;
			retObj = restOfObjects[objIndex];
		} else {
			retObj = null;
		}
		
		// OnAimedBy reserves the object for this NPC, so later calls skip it until the reservation
		// is cleared.
		if(retObj != null){
			retObj.SendMessage("OnAimedBy", npc);
		}
		return retObj;
	}

	
	void OnReset(){
		SetupLists();
	}

	/// <summary>
	/// Only tables, barrels and crates carry bottles. Any idle bottle within 0.9 units horizontally
	/// of such an object crashes with it.
	/// </summary>
	void CheckBottlesOnTables(SAB2_Object obj){
		if(obj.objectType == SAB2_Object.ObjectTypes.table 
		   || obj.objectType == SAB2_Object.ObjectTypes.barrel 
		   || obj.objectType == SAB2_Object.ObjectTypes.crate) {
			foreach (var item in levelBottles) {
				if(item.objectState == SAB2_Object.ObjectStates.idle){
					Vector3 obj2obj = item.transform.position - obj.transform.position;
					obj2obj.y = 0;
					if(obj2obj.magnitude < 0.9f){
						item.gameObject.SendMessage("OnCrashed");
					}
				}
			}
		}
	}

	/// <summary>
	/// Grabbing a non-bottle object re-rasterizes the obstacle grid, since the object has left its
	/// place. Bottles resting on it are then crashed.
	/// </summary>
	void OnObjectHasBeenGrabbed(SAB2_Object obj){
		if(obj.objectType != SAB2_Object.ObjectTypes.bottle){
			obstacleGridComponent.Rasterize();
			CheckBottlesOnTables(obj);
		}
	}

	/// <summary>
	/// Only direct, active children that carry SAB2_Object are listed. The split uses a
	/// case-sensitive search for "Bottle" in the child's name, not objectType.
	/// </summary>
	void SetupLists(){
		levelObjects = new List<SAB2_Object>();
		levelBottles = new List<SAB2_Object>();
		foreach (Transform childTr in this.transform) {
			if(!childTr.gameObject.active || childTr.GetComponent<SAB2_Object>() == null){
				continue;
			}
			
			bool isBottle = childTr.name.Contains("Bottle");
			if (isBottle){
				levelBottles.Add(childTr.GetComponent<SAB2_Object>());
			} else {
				levelObjects.Add(childTr.GetComponent<SAB2_Object>());
			}
		}
	}

	/// <summary>
	/// Bottles are skipped. The distance is full 3D, and the reach is the item's own Radius plus
	/// 0.2; a barrel of radius 1.2, for example, breaks within 1.4 units.
	/// </summary>
	void OnNotifySplashDamage(Vector3 position){
		foreach (var item in levelObjects){
			if (item.objectState != SAB2_Object.ObjectStates.idle)
			{
				continue;
			}
			
			Vector3 objDir = item.transform.position - position;
			float distMagn = objDir.magnitude;
			if (distMagn <= item.Radius + 0.2f)
			{
				item.gameObject.SendMessage("OnCrashed");
			}
		}
	}
	
	/// <summary>
	/// Same as OnNotifySplashDamage, but every non-bottle object uses the caller's radius.
	/// </summary>
	public void OnNotifySplashDamageRadial(Vector3 position, float radius){
		foreach (var item in levelObjects){
			if (item.objectState != SAB2_Object.ObjectStates.idle){
				continue;
			}			
			Vector3 objDir = item.transform.position - position;
			float distMagn = objDir.magnitude;
			if (distMagn <= radius){
				item.gameObject.SendMessage("OnCrashed");
			}
		}		
	}

	/// <summary>
	/// Sends OnNotifyHit to every idle non-bottle object inside the move's range and cone. The cone
	/// is measured from forcedDirection in 3D. Returns true when at least one object was hit.
	/// </summary>
	public bool CheckAttack(MovelistManager.Movement movement, Vector3 attackerPos){
		bool retVal = false;
		foreach (var item in levelObjects) {
			if (item.objectState != SAB2_Object.ObjectStates.idle){
				continue;
			}
			Vector3 obj2attacker = item.transform.position - attackerPos;
			float minAngle = Vector3.Angle(movement.forcedDirection, obj2attacker);
			float dist = obj2attacker.magnitude;
			if(dist < movement.moveData.range && minAngle < movement.moveData.angle ){
				item.SendMessage("OnNotifyHit", movement);
				retVal = true;
			}
		}
		return retVal;
	}

	/// <summary>
	/// FindGameObjectWithTag returns null when no object has the tag, so all four wall tags must
	/// exist in the scene before Awake runs.
	/// </summary>
	void SetupWallsData(){
		wallDatas = new WallData();
		GameObject leftManagerWall = GameObject.FindGameObjectWithTag("Wall_left");
		wallDatas.leftX = leftManagerWall.transform.position.x;
		wallDatas.leftSolid = leftManagerWall.name.Contains("solid");
		Debug.Log("left wal game manager " + wallDatas.leftX);

		GameObject rightManagerWall = GameObject.FindGameObjectWithTag("Wall_right");
		wallDatas.rightX = rightManagerWall.transform.position.x;
		wallDatas.rightSolid = rightManagerWall.name.Contains("solid");

		GameObject topManagerWall = GameObject.FindGameObjectWithTag("Wall_top");
		wallDatas.topZ = topManagerWall.transform.position.z;
		wallDatas.topSolid = topManagerWall.name.Contains("solid");

		GameObject bottomManagerWall = GameObject.FindGameObjectWithTag("Wall_bottom");
		wallDatas.bottomZ = bottomManagerWall.transform.position.z;

	}

	/// <summary>
	/// The lists must exist before any query or message arrives, so they are built in Awake rather
	/// than Start.
	/// </summary>
	void Awake () {
		SetupLists();
		obstacleGridComponent = GameObject.FindGameObjectWithTag("PathGrid").GetComponent<ObstacleGridComponent >();
		SetupWallsData();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
