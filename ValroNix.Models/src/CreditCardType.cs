/*
 * Lists card brands, each with a display description.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public enum CreditCardType
    {
        [Display(Description = "American Express ")]
        AmericanExpress = 1,
        /// <summary>
        /// Implicit values follow: Discover 2, MasterCard 3, Visa 4.
        /// </summary>
        [Display(Description = "Discover")]
        Discover,
        [Display(Description = "MasterCard")]
        MasterCard,
        [Display(Description = "Visa")]
        Visa
    }
}
