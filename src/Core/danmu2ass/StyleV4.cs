/*
 * Holds one style's 23 values, a Name plus 22 fields, and renders them as a single line.
 * StylesV4Plus concatenates these lines in list order to build its block. Every value is stored as
 * given and none is checked against a range or format.
 */
using System;

namespace Core.danmu2ass
{
	[Serializable]
	public sealed class StyleV4
	{
		private string fontName;

		private int fontSize;

		/// <summary>
		/// Colours are opaque strings, written exactly as set, so their format is entirely up to
		/// the caller.
		/// </summary>
		private string primaryColour;

		private string secondaryColour;

		private string outlineColour;

		private string backColour;

		/// <summary>
		/// Bold, italic, underline and strike-out are plain ints, written as numbers with no range
		/// check.
		/// </summary>
		private int bold;

		private int italic;

		private int underline;

		private int strikeOut;

		/// <summary>
		/// Scale values are ints, while spacing and angle below are floats; floats go through
		/// default ToString, which uses the current culture's decimal separator.
		/// </summary>
		private int scaleX;

		private int scaleY;

		private float spacing;

		private float angle;

		private int borderStyle;

		/// <summary>
		/// Outline, shadow and alignment are strings here, so any text set on them passes through
		/// unchanged.
		/// </summary>
		private string outline;

		private string shadow;

		private string alignment;

		/// <summary>
		/// Margins are ints here, while Dialogue keeps its margins as strings.
		/// </summary>
		private int marginL;

		private int marginR;

		private int marginV;

		private int encoding;

		/// <summary>
		/// Written first, before the font name; a null Name adds nothing, leaving the prefix
		/// followed directly by the separator.
		/// </summary>
		public string Name { get; set; }

		public string GetFontName()
		{
			return fontName;
		}

		public void SetFontName(string value)
		{
			fontName = value;
		}

		public int GetFontSize()
		{
			return fontSize;
		}

		public void SetFontSize(int value)
		{
			fontSize = value;
		}

		public string GetPrimaryColour()
		{
			return primaryColour;
		}

		public void SetPrimaryColour(string value)
		{
			primaryColour = value;
		}

		public string GetSecondaryColour()
		{
			return secondaryColour;
		}

		public void SetSecondaryColour(string value)
		{
			secondaryColour = value;
		}

		public string GetOutlineColour()
		{
			return outlineColour;
		}

		public void SetOutlineColour(string value)
		{
			outlineColour = value;
		}

		public string GetBackColour()
		{
			return backColour;
		}

		public void SetBackColour(string value)
		{
			backColour = value;
		}

		public int GetBold()
		{
			return bold;
		}

		public void SetBold(int value)
		{
			bold = value;
		}

		public int GetItalic()
		{
			return italic;
		}

		public void SetItalic(int value)
		{
			italic = value;
		}

		public int GetUnderline()
		{
			return underline;
		}

		public void SetUnderline(int value)
		{
			underline = value;
		}

		public int GetStrikeOut()
		{
			return strikeOut;
		}

		public void SetStrikeOut(int value)
		{
			strikeOut = value;
		}

		public int GetScaleX()
		{
			return scaleX;
		}

		public void SetScaleX(int value)
		{
			scaleX = value;
		}

		public int GetScaleY()
		{
			return scaleY;
		}

		public void SetScaleY(int value)
		{
			scaleY = value;
		}

		public float GetSpacing()
		{
			return spacing;
		}

		public void SetSpacing(float value)
		{
			spacing = value;
		}

		public float GetAngle()
		{
			return angle;
		}

		public void SetAngle(float value)
		{
			angle = value;
		}

		public int GetBorderStyle()
		{
			return borderStyle;
		}

		public void SetBorderStyle(int value)
		{
			borderStyle = value;
		}

		public string GetOutline()
		{
			return outline;
		}

		public void SetOutline(string value)
		{
			outline = value;
		}

		public string GetShadow()
		{
			return shadow;
		}

		public void SetShadow(string value)
		{
			shadow = value;
		}

		public string GetAlignment()
		{
			return alignment;
		}

		public void SetAlignment(string value)
		{
			alignment = value;
		}

		public int GetMarginL()
		{
			return marginL;
		}

		public void SetMarginL(int value)
		{
			marginL = value;
		}

		public int GetMarginR()
		{
			return marginR;
		}

		public void SetMarginR(int value)
		{
			marginR = value;
		}

		public int GetMarginV()
		{
			return marginV;
		}

		public void SetMarginV(int value)
		{
			marginV = value;
		}

		public int GetEncoding()
		{
			return encoding;
		}

		public void SetEncoding(int value)
		{
			encoding = value;
		}

		public override string ToString()
		{
			// Starts with a Strings.jx prefix, places the same Strings.jx(-1596051866) value
			// between each of the 23 values (22 separators) and ends with the terminator Dialogue
			// also uses. For a new StyleV4, every int and float writes 0 and every string writes
			// nothing.
			return Strings.jx(-1596047529) + Name + Strings.jx(-1596051866) + GetFontName() + Strings.jx(-1596051866) + GetFontSize() + Strings.jx(-1596051866) + GetPrimaryColour() + Strings.jx(-1596051866) + GetSecondaryColour() + Strings.jx(-1596051866) + GetOutlineColour() + Strings.jx(-1596051866) + GetBackColour() + Strings.jx(-1596051866) + GetBold() + Strings.jx(-1596051866) + GetItalic() + Strings.jx(-1596051866) + GetUnderline() + Strings.jx(-1596051866) + GetStrikeOut() + Strings.jx(-1596051866) + GetScaleX() + Strings.jx(-1596051866) + GetScaleY() + Strings.jx(-1596051866) + GetSpacing() + Strings.jx(-1596051866) + GetAngle() + Strings.jx(-1596051866) + GetBorderStyle() + Strings.jx(-1596051866) + GetOutline() + Strings.jx(-1596051866) + GetShadow() + Strings.jx(-1596051866) + GetAlignment() + Strings.jx(-1596051866) + GetMarginL() + Strings.jx(-1596051866) + GetMarginR() + Strings.jx(-1596051866) + GetMarginV() + Strings.jx(-1596051866) + GetEncoding() + Strings.jx(-1596055013);
		}
	}
}
