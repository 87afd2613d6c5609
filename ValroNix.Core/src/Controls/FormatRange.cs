/*
 * Plain data record for one tagged span: its element name, start offset and length.
 */
namespace ValroNix.Core.Controls
{
    public class FormatRange
    {
        public string ElementName { get; set; }

        public int Start { get; set; }

        public int Length { get; set; }
    }
}
