/*
 * Holds header values for the script and writes each one after its own Strings.jx label, producing
 * the single text block that AssInfo places first.
 */
using System;

namespace Core.danmu2ass
{
	[Serializable]
	public sealed class ScriptInfo
	{
		private string title;

		private string originalScript;

		private string originalTiming;

		/// <summary>
		/// Declared Y before X, but ToString writes the X resolution first.
		/// </summary>
		private int playResY;

		private int playResX;

		private int wrapStyle;

		private string collisions;

		public string GetTitle()
		{
			return title;
		}

		public void SetTitle(string value)
		{
			title = value;
		}

		public string GetOriginalScript()
		{
			return originalScript;
		}

		public void SetOriginalScript(string value)
		{
			originalScript = value;
		}

		public string GetOriginalTiming()
		{
			return originalTiming;
		}

		public void SetOriginalTiming(string value)
		{
			originalTiming = value;
		}

		public int GetPlayResY()
		{
			return playResY;
		}

		public void SetPlayResY(int value)
		{
			playResY = value;
		}

		public int GetPlayResX()
		{
			return playResX;
		}

		public void SetPlayResX(int value)
		{
			playResX = value;
		}

		public int GetWrapStyle()
		{
			return wrapStyle;
		}

		public void SetWrapStyle(int value)
		{
			wrapStyle = value;
		}

		public string GetCollisions()
		{
			return collisions;
		}

		public void SetCollisions(string value)
		{
			collisions = value;
		}

		public override string ToString()
		{
			// Each value follows a distinct label, and the block ends with a closing Strings.jx
			// value. Unset strings write nothing and unset ints write 0, so a fresh ScriptInfo
			// yields every label followed by an empty or zero value.
			return Strings.jx(-1596047388) + GetTitle() + Strings.jx(-1596047421) + GetOriginalScript() + Strings.jx(-1596047445) + GetOriginalTiming() + Strings.jx(-1596047475) + GetPlayResX() + Strings.jx(-1596047470) + GetPlayResY() + Strings.jx(-1596047517) + GetWrapStyle() + Strings.jx(-1596047503) + GetCollisions() + Strings.jx(-1596047549);
		}
	}
}
