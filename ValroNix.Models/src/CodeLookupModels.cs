/*
 * Defines three small lookup types. Contact types and colors each carry a required name of up to
 * 250 characters, and a device push registration pairs a platform with a handle string.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class ContactTypeModel : BaseModel
    {
        public override int Id { get; set; }

        [StringLength(250)]
        [Required]
        public string Name { get; set; }
    }
}

namespace ValroNix.Models
{
    public class DevicePushRegistrationModel
    {
        public DevicePlatformType DevicePlatform { get; set; }
        public string Handle { get; set; }
    }
}

namespace ValroNix.Models
{
    public class ColorModel : BaseModel
    {
        public override int Id { get; set; }

        [StringLength(250)]
        [Required]
        public string Name { get; set; }
    }
}
