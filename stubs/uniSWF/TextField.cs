// Stand-in for uniSWF (pumpkin.text): a text field holding its text and format; nothing is drawn.
using System.Text;
using UnityEngine;
using pumpkin.display;

namespace pumpkin.text
{
	public class TextFormat
	{
		public Color color = Color.white;
	}

	public class TextField : DisplayObject
	{
		public string text = "";
		public TextFormat textFormat = new TextFormat();

		internal override void Dump(StringBuilder sb, string indent)
		{
			if (!visible)
				return;
			sb.Append(indent).Append(name).Append(":");
			if (!string.IsNullOrEmpty(text))
				sb.Append(" ").Append(text.Replace("\r", "").Replace("\n", " / "));
			sb.AppendLine();
		}
	}
}
