// Stand-in for the Miniclip portal API: the game runs outside that portal.
public class MiniclipAPIManager
{
	public static bool IsOnMiniclip()
	{
		return false;
	}
}
