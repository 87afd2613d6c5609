/*
 * Places a panel on a vehicle type, with an optional location and section, a sort order and damage
 * flags, and builds a display name from the linked records.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class VehiclePanelModel : BaseModel
    {
        public override int Id { get; set; }
        public int VehicleTypeId { get; set; }
        public string VehicleTypeName { get; set; }
        public int PanelId { get; set; }
        public PanelModel Panel { get; set; }
        
        public int? PanelLocationId { get; set; }
        public PanelLocationModel PanelLocation { get; set; }

        public int? PanelSectionId { get; set; }
        public PanelSectionModel PanelSection { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Nullable, so whether the panel has an operation can be left unknown.
        /// </summary>
        public bool? HasOperation { get; set; }
        public bool NoDamage { get; set; }
        
        /// <summary>
        /// This field gives vehicle panel full name
        /// </summary>
        public string Name
        {
            // Builds the name from the inside out: the panel name first, then the section and then
            // the location, each put in front with a space. Location Left, section Front and panel
            // Door give "Left Front Door". With no panel the result is "Left Front " with a
            // trailing space, and with none of the three it is empty.
            get
            {
                string result = string.Empty;

                if (this.Panel != null)
                {
                    result = this.Panel.Name;
                }

                if (this.PanelSection != null)
                {
                    result = string.Format("{0} {1}", this.PanelSection.Name, result);
                }

                if (this.PanelLocation != null)
                {
                    result = string.Format("{0} {1}", this.PanelLocation.Name, result);
                }
            
                return result;
            }
        }
    }
}
