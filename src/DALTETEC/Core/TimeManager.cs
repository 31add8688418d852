using UnityEngine;

namespace DALTETEC.Core
{
	// The game clock's owner. A new one is made when the engine's frame counter goes back (the engine was reset).
	public class TimeManager
	{
		protected static TimeManager instance;

		protected TimeSource masterSource = new TimeSource();

		public static TimeManager Instance
		{
			get
			{
				if (instance == null || Time.frameCount < instance.masterSource.lastFrame)
					instance = new TimeManager();
				return instance;
			}
		}

		public TimeSource MasterSource { get { return masterSource; } }
	}
}
