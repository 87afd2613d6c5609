/*
 * Gives the About page a fixed HTML document. The constructor builds it once and exposes it
 * through a change-notifying property, so a bound web view can show it without any data access.
 * The text is not loaded from storage or the network, so changing what the page says means editing
 * the string literal itself.
 */
using ValroNix.Core.Areas.Common.ViewModels;

namespace ValroNix.Core.Areas.Settings.ViewModels
{
    public class AboutUsViewModel : BaseViewModel
    {
        private string _html;

        public string Html
        {
            get => _html;
            // Goes through SetProperty, like the constructor does, instead of writing _html
            // directly.
            set => SetProperty(ref _html, value);
        }

        public AboutUsViewModel()
        {
            // Each paragraph has an inline Arial font style, and the paragraphs are joined with
            // CRLF breaks. The value is a complete html/head/body document, so it can be used as
            // it is.
            Html = "<html><head><title></title></head><body><p style='font-family:arial'>Trusted by generations of healthcare providers, RENTAREL delivers innovative health knowledge products and services that support prescribing decisions and patient adherence to improve health.</p>\r\n" +
                "<p style='font-family:arial'>As a leading provider of behavior-based prescription management programs, RENTAREL provides event-driven and clinically relevant healthcare messaging through its patented process that improves patient compliance and outcomes, while preserving privacy.</p>\r\n" +
                "<p style='font-family:arial'>This network is made up of e-prescribing, electronic medical record (EMR), and electronic health record (EHR) applications, chain and independent pharmacies, and sponsors of healthcare-related education such as pharmaceutical manufacturers, health plans, payers, and pharmacy benefit managers.</p>\r\n" +
                "<p style='font-family:arial'>The <strong>Physicians' Desk Reference<sup>®</sup></strong> suite of services provides healthcare professionals multichannel access to important drug information: <strong>the RENTAREL<sup>®</sup></strong>, the most recognized drug information reference available in the U.S.; interactive drug information services for EHR/EMR systems; digital communication services; RENTAREL.net<sup>®</sup>; and <strong><em>mobile</em>RENTAREL<sup>®</sup></strong>.</p></body></html>";
        }
    }
}
