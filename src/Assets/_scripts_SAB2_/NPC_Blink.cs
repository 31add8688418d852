/*
 * Hides and shows the object in gfx in a blinking pattern timed on TimeManager's master clock,
 * then hides it for good and tells the NPCsManager. StartBlinking writes the current clock into
 * three timers; Update then flips visibility each time the flip delay has passed, and the delay
 * shrinks as the blink runs on. Once blinkInterval seconds have gone by it hides gfx, resets the
 * timers to -1 and sends OnFinishedBlinking, with this object, to the manager found in Start.
 */
using UnityEngine;

public class NPC_Blink : MonoBehaviour
{
    protected SkinnedMeshRenderer[] charactedParts;
    protected float blinkTimer = -1f;
    protected float startBlinkTime;
    protected float timeToBlink = 0.1f;
    protected float totalBlinkTime=-1;
    protected float blinkInterval=2;
    protected bool visible=true;
    protected bool blinked=false;
    protected NPCsManager npcsManager;
    public GameObject gfx;
	
    #region Monobehaviour methods

    void Start(){
        npcsManager = GameObject.FindGameObjectWithTag("NPCsManager").GetComponent<NPCsManager>();
    }

	private void EnableDisableGameObjectsGraphics(bool enable){
        gfx.SetActiveRecursively(enable);
	}
	
	private void StartBlinking(){
            blinkTimer = TimeManager.Instance.MasterSource.TotalTime;
            totalBlinkTime = blinkTimer;
            startBlinkTime = blinkTimer;
	}

	private void StopBlinking(){
        blinkTimer = -1f;
        totalBlinkTime=-1f;
	}

	private void Update(){
        float t = TimeManager.Instance.MasterSource.TotalTime;
        // A negative blinkTimer means no blink is running.
        if(blinkTimer<0){
			return;
		}
        if(totalBlinkTime > 0 && t-totalBlinkTime < blinkInterval){
            if(blinkTimer>0 && t - blinkTimer > timeToBlink){
                visible = !visible;
                blinkTimer = t;
                // Update flips when t passes blinkTimer + timeToBlink, so the gap after a flip at
                // elapsed time e is 0.2 - 0.05e seconds. The first flip comes 0.1 s after the
                // start; a flip at e = 1 leaves a 0.15 s gap, so the flashes speed up until the 2
                // s window ends.
                blinkTimer = t + timeToBlink - (t - startBlinkTime) * 0.05f;
                
                EnableDisableGameObjectsGraphics(visible);
            }
        }else if(t - totalBlinkTime > blinkInterval && totalBlinkTime > 0){
            EnableDisableGameObjectsGraphics(false);
            blinkTimer = -1f;
            totalBlinkTime=-1;
            npcsManager.SendMessage("OnFinishedBlinking", gameObject);
        }
	}

    #endregion

}
