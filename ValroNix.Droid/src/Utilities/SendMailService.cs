/*
 * Opens an email draft on Android by starting an ActionSend intent of type message/rfc822 with
 * recipients, CC, subject and a body converted from HTML. CanSend is always true, and the
 * single-recipient overload forwards to the full one with empty CC and BCC arrays.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using System.Collections.Generic;
using ValroNix.Core.Controls.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ValroNix.Droid.Services.SendMailService))]

namespace ValroNix.Droid.Services
{
    public class SendMailService : ISendMailService
    {
        public bool CanSend => true;


        public void ShowDraft(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraEmail, to);
            intent.PutExtra(Intent.ExtraCc, cc);
            intent.PutExtra(Intent.ExtraSubject, subject);
            // From Android N the legacy HTML mode is passed explicitly; older versions use the
            // one-argument FromHtml.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                intent.PutExtra(Intent.ExtraText, Html.FromHtml(body, FromHtmlOptions.ModeLegacy));
            else
                intent.PutExtra(Intent.ExtraText, Html.FromHtml(body));
            intent.SetType("message/rfc822");
            Forms.Context.StartActivity(intent);
        }

        public void ShowDraft(string subject, string body, bool html, string to, IEnumerable<string> attachments = null)
        {
            this.ShowDraft(subject, body, html, new[] { to }, new string[] { }, new string[] { }, attachments);
        }
    }
}
