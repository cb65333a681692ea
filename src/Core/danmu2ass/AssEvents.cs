/*
 * Holds the ordered dialogue lines and renders them as one block: a Strings.jx header followed by
 * each dialogue's text in list order.
 */
using System;
using System.Collections.Generic;

namespace Core.danmu2ass
{
	[Serializable]
	public sealed class AssEvents
	{
		private List<Dialogue> dialogues;

		public AssEvents()
		{
			SetDialogues(new List<Dialogue>());
		}

		public List<Dialogue> GetDialogues()
		{
			return dialogues;
		}

		public void SetDialogues(List<Dialogue> value)
		{
			dialogues = value;
		}

		public override string ToString()
		{
			string text = string.Empty;
			// A null list passed to SetDialogues throws here; an empty list yields only the
			// header.
			foreach (Dialogue item in GetDialogues())
			{
				text += item.ToString();
			}
			return Strings.jx(-1596049139) + text;
		}
	}
}
