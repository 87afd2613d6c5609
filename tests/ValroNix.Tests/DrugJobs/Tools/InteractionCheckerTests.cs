/*
 * Drives the drug-interaction tool on a device phone by text commands and checks the screen text
 * returned after the last command of each run. Drugs are added through the product search. The
 * check button's label, colour and enabled state follow the number of drugs and the interactions
 * found between them, and its detail groups interactions under severity headings.
 */
using Xunit;

namespace ValroNix.Tests.DrugJobs.Tools
{
    [Collection("Device")]
    public class InteractionCheckerTests : ToolsPhone
    {
        /// <summary>
        /// Three commands that add one drug: open the add screen, search for the product and take
        /// the first result.
        /// </summary>
        static string[] Add(string product) => new[] { "tap + Add Drug", "type srchInteractionDrug " + product, "pick lstResults 1" };

        [Fact]
        public void TwoDrugsFoundByProductSearch_AreChecked_AndTheDetailTellsSeverityAndNotes()
        {
            using (var phone = Start())
            {
                Run(phone, "tap Interactions");
                // With a single drug there is nothing to compare, so the check stays disabled.
                Assert.Contains("#btnCheck Button \"Check Interactions\" (disabled)", Run(phone, Add("zorvatil 10")));

                // Retyping the search in another case (no new search) keeps the results shown.
                Assert.Contains("1. Quintera 5 mg capsule", Run(phone, "tap + Add Drug", "type srchInteractionDrug quintera 5", "type srchInteractionDrug Quintera 5"));
                var checker = Run(phone, "pick lstResults 1");
                Assert.Contains("2. Quintera 5 mg capsule", checker);
                Assert.Contains("#btnCheck Button \"1 Interaction Found\" #FFFF0000", checker);

                var detail = Run(phone, "tap btnCheck", "tap Image");
                // Replace strips carriage returns so the expected text's newlines match whatever
                // line endings the screen text uses.
                Assert.Contains("== Major\n    1. Zorvatil 10 mg tablet | Quintera 5 mg capsule | <b>Professional Notes</b>", detail.Replace("\r", ""));
                Assert.Contains("Start the second drug at a low dose", detail);
            }
        }

        [Fact]
        public void TheWorstSeverityColoursTheCheck_AndBelowTwoDrugsThereIsNoCheck()
        {
            using (var phone = Start())
            {
                Run(phone, "tap Interactions");
                Run(phone, Add("zorvatil 10"));
                Assert.Contains("#btnCheck Button \"1 Interaction Found\" #FFFFA500", Run(phone, Add("pellacor")));
                // A third drug adds two more pairs, so the label counts three, and the colour
                // changes to the one for the worst severity among them.
                Assert.Contains("#btnCheck Button \"3 Interactions Found\" #FF8B0000", Run(phone, Add("quintera 5")));

                var detail = Run(phone, "tap btnCheck");
                Assert.True(detail.IndexOf("== Severe") < detail.IndexOf("== Major") && detail.IndexOf("== Major") < detail.IndexOf("== Moderate"), detail);

                // Deleting the third drug and then the second leaves one drug, which disables the
                // check again and brings back its hint.
                Run(phone, "back", "hold GSDDProductsListView 3", "answer Delete");
                var one = Run(phone, "hold GSDDProductsListView 2", "answer Delete");
                Assert.Contains("#btnCheck Button \"Check Interactions\" (disabled)", one);
                Assert.Contains("Add at least one more drug to check for potential interactions.", one);
            }
        }
    }
}
