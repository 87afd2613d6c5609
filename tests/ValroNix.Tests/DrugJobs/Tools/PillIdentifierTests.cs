/*
 * Checks the pill identifier on a device phone. Each criterion entered (imprint, colour, shape,
 * scoring) recounts the matches on the result button at once. The button opens the matching pills,
 * and a pill's entry opens its full image. Criteria that match nothing, and clearing them all,
 * leave the button disabled.
 */
using Xunit;

namespace ValroNix.Tests.DrugJobs.Tools
{
    [Collection("Device")]
    public class PillIdentifierTests : ToolsPhone
    {
        [Fact]
        public void ImprintColourShapeAndScoring_CountLive_AndTheResultOpensItsImage()
        {
            using (var phone = Start())
            {
                // With no criterion set, the button is disabled and asks for one.
                Assert.Contains("#pillIdentifierBtn Button \"Select attribute(s) to see result\" (disabled)", Run(phone, "tap Pill ID", "wait"));
                Assert.Contains("\"2 Results Found >\"", Run(phone, "type imprint1Cell zv"));
                // Adding a colour narrows the two imprint matches to one.
                Assert.Contains("\"1 Results Found >\"", Run(phone, "tap Any Color", "pick lstResults 3"));
                var criteria = Run(phone, "tap Any Shape", "pick lstResults 2", "tap Any Scoring", "pick lstResults 3");
                Assert.Contains("    Yellow\n    Round\n    1 Score\n  #pillIdentifierBtn Button \"1 Results Found >\"", criteria.Replace("\r", ""));

                var results = Run(phone, "tap pillIdentifierBtn");
                Assert.Contains("/pillimages/thumbnails/zv20.png\n  Label \"Zorvatil 20 mg tablet\"", results.Replace("\r", ""));

                var image = Run(phone, "tap PillStack");
                Assert.Contains("#pillName Label \"Zorvatil 20 mg tablet\"", image);
                // The port is matched by a pattern because it is not fixed in the expected text.
                Assert.Matches("#pillImage Image http://127.0.0.1:[0-9]+/pillimages/zv20.png", image);
            }
        }

        [Fact]
        public void CriteriaThatMatchNothing_FindNoResult_AndClearAllLeavesNothingToSearch_WithNoCrash()
        {
            using (var phone = Start())
            {
                Run(phone, "tap Pill ID", "wait");
                Assert.Contains("#pillIdentifierBtn Button \"No Result Found\" (disabled)", Run(phone, "type imprint1Cell zv", "tap Any Shape", "pick lstResults 4"));
                // Clear All asks for confirmation first; answering it resets the imprint, the
                // shape and the button, as the asserts below read back.
                var cleared = Run(phone, "menu Clear All", "answer Clear All");
                Assert.DoesNotContain("crash:", cleared);
                Assert.Contains("#imprint1Cell Entry \"\"", cleared);
                Assert.Contains("    Any Shape\n", cleared.Replace("\r", ""));
                Assert.Contains("#pillIdentifierBtn Button \"Select attribute(s) to see result\" (disabled)", cleared);
            }
        }
    }
}
