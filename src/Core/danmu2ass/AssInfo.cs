/*
 * Top-level container that joins script info, styles and events. The constructor fills all three
 * with empty objects, and ToString writes them in that order with the same Strings.jx separator
 * between sections.
 */
using System;

namespace Core.danmu2ass
{
	[Serializable]
	public sealed class AssInfo
	{
		private ScriptInfo scriptInfo;

		private StylesV4Plus styles;

		private AssEvents events;

		public AssInfo()
		{
			SetScriptInfo(new ScriptInfo());
			SetStyles(new StylesV4Plus());
			SetEvents(new AssEvents());
		}

		public ScriptInfo GetScriptInfo()
		{
			return scriptInfo;
		}

		public void SetScriptInfo(ScriptInfo value)
		{
			scriptInfo = value;
		}

		public StylesV4Plus GetStyles()
		{
			return styles;
		}

		public void SetStyles(StylesV4Plus value)
		{
			styles = value;
		}

		public AssEvents GetEvents()
		{
			return events;
		}

		public void SetEvents(AssEvents value)
		{
			events = value;
		}

		public override string ToString()
		{
			// ScriptInfo is dereferenced directly, so a null one throws, while null styles or
			// events just leave an empty section after their separator.
			return GetScriptInfo().ToString() + Strings.jx(-1596055013) + GetStyles()?.ToString() + Strings.jx(-1596055013) + GetEvents()?.ToString();
		}
	}
}
