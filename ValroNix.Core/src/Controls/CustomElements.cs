/*
 * Normalises an element name to trimmed lower case and builds its start and end marker tags from
 * the name as it was passed.
 */
using System;
namespace ValroNix.Core.Controls
{
	public class CustomElements
	{
		public CustomElements(string elementName)
		{
			ElementName =  (elementName ?? "").Trim().ToLower();

			StartTag = "#" + elementName + "St#";
			EndTag = "#" + elementName + "Ed#";
		}

		public string ElementName{get; private set;}
		public string StartTag { get; private set; }
		public string EndTag { get; private set; }
	}
}
