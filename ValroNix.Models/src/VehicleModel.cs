/*
 * Describes one vehicle: VIN, year, make, model, color, type, plate, stock and job numbers, state
 * and mileage.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class VehicleModel : BaseModel
    {
        public override int Id { get; set; }
        [StringLength(250)]
        public string VIN { get; set; }
        /// <summary>
        /// Year is a string of at most four characters, such as "2019".
        /// </summary>
        [StringLength(4)]
        public string Year { get; set; }
        [StringLength(250)]
        public string Make { get; set; }
        [StringLength(250)]
        public string Model { get; set; }
        [StringLength(250)]
        public string Color { get; set; }
        /// <summary>
        /// VehicleTypeId is a plain int, so it is 0 until set; VehicleTypeName has no length limit.
        /// </summary>
        public int VehicleTypeId { get; set; }
        public string VehicleTypeName { get; set; }
        [StringLength(250)]
        public string Plate { get; set; }
        [StringLength(250)]
        public string Stock { get; set; }
        [StringLength(250)]
        public string JobNumber { get; set; }
        [StringLength(250)]
        public string State { get; set; }
        public double? Mileage { get; set; }
    }
}
