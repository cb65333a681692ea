/*
 * Holds the ten values of one event line and renders them in a fixed order; each value is stored
 * and written as given, with no checking or formatting.
 */
using System;

namespace Core.danmu2ass
{
	[Serializable]
	public sealed class Dialogue
	{
		private int layer;

		private string start;

		private string end;

		private string style;

		/// <summary>
		/// Margins are kept as strings here, unlike the int margins of StyleV4, so any text passed
		/// in is written verbatim.
		/// </summary>
		private string marginL;

		private string marginR;

		private string marginV;

		private string effect;

		private string text;

		public int GetLayer()
		{
			return layer;
		}

		public void SetLayer(int value)
		{
			layer = value;
		}

		public string GetStart()
		{
			return start;
		}

		public void SetStart(string value)
		{
			start = value;
		}

		public string GetEnd()
		{
			return end;
		}

		public void SetEnd(string value)
		{
			end = value;
		}

		public string GetStyle()
		{
			return style;
		}

		public void SetStyle(string value)
		{
			style = value;
		}

		/// <summary>
		/// Written fifth, between the style and the left margin, even though it is declared among
		/// the accessors.
		/// </summary>
		public string Name { get; set; }

		public string GetMarginL()
		{
			return marginL;
		}

		public void SetMarginL(string value)
		{
			marginL = value;
		}

		public string GetMarginR()
		{
			return marginR;
		}

		public void SetMarginR(string value)
		{
			marginR = value;
		}

		public string GetMarginV()
		{
			return marginV;
		}

		public void SetMarginV(string value)
		{
			marginV = value;
		}

		public string GetEffect()
		{
			return effect;
		}

		public void SetEffect(string value)
		{
			effect = value;
		}

		public string GetText()
		{
			return text;
		}

		public void SetText(string value)
		{
			text = value;
		}

		public override string ToString()
		{
			// Begins with a Strings.jx prefix, puts the same Strings.jx(-1596051866) value between
			// each of the ten values, and ends with the terminator AssInfo uses between sections;
			// an unset string adds nothing and an unset layer writes 0.
			return Strings.jx(-1596049385) + GetLayer() + Strings.jx(-1596051866) + GetStart() + Strings.jx(-1596051866) + GetEnd() + Strings.jx(-1596051866) + GetStyle() + Strings.jx(-1596051866) + Name + Strings.jx(-1596051866) + GetMarginL() + Strings.jx(-1596051866) + GetMarginR() + Strings.jx(-1596051866) + GetMarginV() + Strings.jx(-1596051866) + GetEffect() + Strings.jx(-1596051866) + GetText() + Strings.jx(-1596055013);
		}
	}
}
