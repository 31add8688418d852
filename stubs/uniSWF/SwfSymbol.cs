// Stand-in for uniSWF (pumpkin.swf): no SWF art exists, so a symbol "file.swf:ClassName" is only its class name.
namespace pumpkin.swf
{
	internal static class SwfSymbol
	{
		internal static string ClassName(string path)
		{
			int colon = path.LastIndexOf(':');
			return colon < 0 ? path : path.Substring(colon + 1);
		}
	}
}
