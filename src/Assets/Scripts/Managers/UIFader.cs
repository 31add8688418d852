/*
 * A StartFade message carrying a FadeMessage starts a fade, and Update compares elapsed game-clock
 * time with its secs; once they have passed, it drops the fade and calls the callback.
 */
using UnityEngine;

public class UIFader : MonoBehaviour
{
	public enum FadeType
	{
		FadeIn,
		FadeOut
	}
	
	public delegate void FadeCompleted();
	
	// nothing is drawn: a fade only takes its time, then calls onCompleted
	public class FadeMessage
	{
		public float secs;
		public FadeCompleted onCompleted;
		
		public FadeMessage(FadeType _type, float _secs, FadeCompleted _onCompleted = null)
		{
			secs = _secs;
			onCompleted = _onCompleted;
		}
	}
	
	protected FadeMessage currentFade = null;
	protected float fadeStartTime;
	
	void StartFade(FadeMessage msg)
	{
		// A new fade replaces a running one, and the replaced fade's callback is never called.
		currentFade = msg;
		fadeStartTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	void Update()
	{
		if(currentFade == null)
			return;
		
		float t = Mathf.Clamp((TimeManager.Instance.MasterSource.TotalTime - fadeStartTime) / currentFade.secs, 0.0f, 1.0f);
		
		if(t >= 1.0f)
		{
			FadeCompleted onCompleted = currentFade.onCompleted;
			// Cleared before the callback runs, so a callback that starts another fade keeps it.
			currentFade = null;
			
			if(onCompleted != null)
				onCompleted();
		}
	}
}
