using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Enums;
using System.Collections.Generic;
using Android.App;
using System.IO;
using System.Threading.Tasks;
using Android.Net;
using Android.Content;
using System;

namespace ValroNix.Droid.Helpers
{
	public class ShareService : BaseShareService
    {
        /// <summary>
        /// Returns false only when there is no report. Once the file is written it returns true,
        /// even if launching the mail app fails inside EmailLocalFile.
        /// </summary>
        public override async Task<bool> Email(byte[] report, List<string> emails, Models.EstimateSummaryModel estimate, SharedFileType sharedFileType, int? documentNumber = null)
        {
            if (report == null)
                return false;

            // Item1 of the returned pair is used as the subject and Item2 as the file name.
            var subjectFilename = GetEmailSubjectAndFilename(estimate, sharedFileType, documentNumber);

            // A report with the same file name overwrites the earlier file in the cache directory.
            var tempPdfPath = Path.Combine(Application.Context.ExternalCacheDir.AbsolutePath, subjectFilename.Item2);

            // The write must finish before the intent is sent, because the receiving app reads the
            // file through the URI.
            await Task.Run(() => File.WriteAllBytes(tempPdfPath, report));

            var filename = subjectFilename.Item2;
            var subject = subjectFilename.Item1;

            EmailLocalFile(emails, tempPdfPath, subject);

            return true;
        }

        /// <summary>
        /// Works like Email but lets the user pick the target app, and reports nothing back to the
        /// caller.
        /// </summary>
        public override async Task Share(byte[] report, Models.EstimateSummaryModel estimate, SharedFileType sharedFileType, int? documentNumber = null)
        {
            if (report == null)
                return;

            var subjectFilename = GetEmailSubjectAndFilename(estimate, sharedFileType, documentNumber);

            var tempPdfPath = Path.Combine(Application.Context.ExternalCacheDir.AbsolutePath, subjectFilename.Item2);

            await Task.Run(() => File.WriteAllBytes(tempPdfPath, report));

            var subject = subjectFilename.Item1;

            ShareLocalFile(tempPdfPath, subject);
        }

        public void EmailLocalFile(List<string> emails, string localFilePath, string subject = "")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(localFilePath))
                {
                    Console.WriteLine("Plugin.ShareFile: ShareLocalFile Warning: localFilePath null or empty");
                    return;
                }

                if (!localFilePath.StartsWith("file://", StringComparison.Ordinal))
                {
                    localFilePath = string.Format("file://{0}", localFilePath);
                }
                var uri = Android.Net.Uri.Parse(localFilePath);

                var intent = new Intent();

                intent.PutExtra(Intent.ExtraSubject, subject);
                // The recipient list is passed as a string array, which is the form ExtraEmail
                // takes.
                intent.PutExtra(Intent.ExtraEmail, emails.ToArray());
                intent.SetFlags(ActivityFlags.ClearTop);
                intent.SetFlags(ActivityFlags.NewTask);
                intent.SetAction(Intent.ActionSend);
                // The message/rfc822 type limits the targets to apps that handle email.
                intent.SetType("message/rfc822");
                intent.PutExtra(Intent.ExtraStream, uri);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);

                // Starting an activity from the application context rather than an Activity needs
                // the NewTask flag.
                Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // Errors are written to the console only; nothing is rethrown and no result is
                // returned.
                if (ex != null && !string.IsNullOrWhiteSpace(ex.Message))
                {
                    Console.WriteLine("Plugin.ShareFile: ShareLocalFile Exception: {0}", ex);
                }
            }
        }

        public void ShareLocalFile(string localFilePath, string title = "")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(localFilePath))
                {
                    Console.WriteLine("Plugin.ShareFile: ShareLocalFile Warning: localFilePath null or empty");
                    return;
                }

                if (!localFilePath.StartsWith("file://", StringComparison.Ordinal))
                {
                    localFilePath = string.Format("file://{0}", localFilePath);
                }

                var uri = Android.Net.Uri.Parse(localFilePath);

                var baseIntent = new Intent();

                baseIntent.PutExtra(Intent.ExtraSubject, title);
                baseIntent.SetFlags(ActivityFlags.ClearTop);
                baseIntent.SetFlags(ActivityFlags.NewTask);
                baseIntent.SetAction(Intent.ActionSend);
                baseIntent.SetType("message/rfc822");
                baseIntent.PutExtra(Intent.ExtraStream, uri);
                baseIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

                // The chooser intent is what gets started, so it needs the NewTask flag as well,
                // for the same application-context reason.
                var intent = Intent.CreateChooser(baseIntent, title);
                intent.SetFlags(ActivityFlags.ClearTop);
                intent.SetFlags(ActivityFlags.NewTask);

                Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                if (ex != null && !string.IsNullOrWhiteSpace(ex.Message))
                {
                    Console.WriteLine("Plugin.ShareFile: ShareLocalFile Exception: {0}", ex);
                }
            }
        }
    }
}
