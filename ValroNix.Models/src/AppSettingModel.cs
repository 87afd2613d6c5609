/*
 * Holds one setting as a plain string key and string value pair.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class AppSettingModel
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

}
