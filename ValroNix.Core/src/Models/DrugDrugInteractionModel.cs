/*
 * Flattens a drug-drug interaction record into a bindable object. The second constructor copies
 * the two products, the severity and the two note texts, then prebuilds Notes as marked-up text.
 * IsExpanded starts false, and the parameterless constructor leaves every other value null.
 */
namespace ValroNix.Core.Models
{
    using System.Text;
    using ValroNix.Api.ServiceContract.Portable.Mobile.Info;

    public class DrugDrugInteractionModel
    {
        public DrugDrugInteractionModel()
        {
        }

        public DrugDrugInteractionModel(DrugDrugInteractionInfo interactionInfo) : this()
        {
            this.ProductAId = interactionInfo.ProductAId;
            this.ProductAName = interactionInfo.ProductAName;
            this.ProductBId = interactionInfo.ProductBId;
            this.ProductBName = interactionInfo.ProductBName;
            this.SeverityId = interactionInfo.SeverityId;
            this.SeverityDescription = interactionInfo.SeverityDescription;
            this.ProfessionalNotesAbbr = interactionInfo.ProfessionalNotesAbbr;
            this.ClinicalManagementStatement = interactionInfo.ClinicalManagementStatement;

            // Each section gets a <b> heading and an <hl> body, and AppendLine adds a newline on
            // top of the explicit \n. Notes "X" and statement "Y" therefore produce: heading, X, a
            // blank line, the second heading, then Y. Null texts concatenate as empty.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<b>Professional Notes</b> \n<hl>" +
                interactionInfo.ProfessionalNotesAbbr + "</hl>");
            sb.AppendLine("\n<b>Clinical Management Statement</b>\n<hl>" +
                    interactionInfo.ClinicalManagementStatement + "</hl>");

            this.Notes = sb.ToString();
        }

        public string ProductAId { get; set; }
        public string ProductAName { get; set; }
        public string ProductBId { get; set; }
        public string ProductBName { get; set; }
        public string SeverityId { get; set; }
        public string SeverityDescription { get; set; }
        public string ProfessionalNotesAbbr { get; set; }
        public string ClinicalManagementStatement { get; set; }
        public bool IsExpanded { get; set; }
        public string Notes { get; set; }
    }
}
