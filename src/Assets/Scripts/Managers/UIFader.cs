using UnityEngine;

public class UIFader : MonoBehaviour
{
	public enum FadeType
	{
		FadeIn,
		FadeOut
	}
	
	public delegate void FadeCompleted();
	
	public class FadeMessage
	{
		public FadeType type;
		public float secs;
		public FadeCompleted onCompleted;
		
		public FadeMessage(FadeType _type, float _secs, FadeCompleted _onCompleted = null)
		{
			type = _type;
			secs = _secs;
			onCompleted = _onCompleted;
		}
	}
	
	// 0: the screen is clear, 1: it is black
	protected float alpha = 0.0f;
	protected FadeMessage currentFade = null;
	protected float fadeStartTime;
	
	public float Alpha { get { return alpha; } }
	
	void StartFade(FadeMessage msg)
	{
		currentFade = msg;
		fadeStartTime = TimeManager.Instance.MasterSource.TotalTime;
		alpha = msg.type == FadeType.FadeIn ? 1.0f : 0.0f;
	}
	
	void Update()
	{
		if(currentFade == null)
			return;
		
		float t = Mathf.Clamp((TimeManager.Instance.MasterSource.TotalTime - fadeStartTime) / currentFade.secs, 0.0f, 1.0f);
		alpha = currentFade.type == FadeType.FadeIn ? 1.0f - t : t;
		
		if(t >= 1.0f)
		{
			FadeCompleted onCompleted = currentFade.onCompleted;
			currentFade = null;
			
			if(onCompleted != null)
				onCompleted();
		}
	}
}
