/*
 * Reports the outcome of a credit card request: a token, a success flag, and the verification
 * status with the processor's response code and text.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class CreditCardResponseModel
    {
        public string CreditCardToken { get; set; }
        public bool Success { get; set; }
        public string VerificationStatus { get; set; }
        public string VerificationProcessorResponseCode { get; set; }
        public string VerificationProcessorResponseText { get; set; }
    }
}
