namespace DALTETEC.Core
{
	public static class StringUtils
	{
		// every caller passes seconds (the gameplay time): the result is "m:ss"
		public static string MillisecondsToTime(float seconds)
		{
			int totalSeconds = (int)seconds;
			return string.Format("{0}:{1:00}", totalSeconds / 60, totalSeconds % 60);
		}
	}
}
