/*
 * Holds the style list and renders it as a Strings.jx header followed by each style's line in list
 * order.
 */
using System;
using System.Collections.Generic;

namespace Core.danmu2ass
{
	[Serializable]
	public sealed class StylesV4Plus
	{
		private List<StyleV4> styles;

		public StylesV4Plus()
		{
			SetStyles(new List<StyleV4>());
		}

		public List<StyleV4> GetStyles()
		{
			return styles;
		}

		public void SetStyles(List<StyleV4> value)
		{
			styles = value;
		}

		public override string ToString()
		{
			string text = string.Empty;
			// A null list set through SetStyles throws here; an empty one yields just the header.
			foreach (StyleV4 item in GetStyles())
			{
				text += item.ToString();
			}
			return Strings.jx(-1596047583) + text;
		}
	}
}
