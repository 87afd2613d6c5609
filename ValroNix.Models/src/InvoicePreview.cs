/*
 * Pairs a PDF's bytes with a remote path string.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class InvoicePreview
    {
        public string RemotePath { get; set; }
        public byte[] PDF { get; set; }
    }
}
