/*
 * Holds a tag name and its ready-made opening and closing tag strings.
 */
using System;

namespace ValroNix.Core.Controls
{
    public class HtmlElement
    {
        public HtmlElement(string elementName)
        {
            // A null name becomes an empty string; the stored name is also trimmed and
            // lower-cased.
            ElementName = (elementName ?? "").Trim().ToLower();
            // The tags are built from the argument exactly as it was passed.
            StartTag = "<" + elementName + ">";
            EndTag = "</" + elementName + ">";

        }
        public string ElementName { get; private set; }
        public string StartTag { get; private set; }
        public string EndTag { get; private set; }
    }
}
