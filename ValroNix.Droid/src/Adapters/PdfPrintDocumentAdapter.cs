/*
 * Prints an existing file through Android's print framework. The file name and path are given at
 * construction. The framework calls OnLayout to get document info named after the file, then
 * OnWrite, which copies the file's bytes at the path into the descriptor it supplies.
 */
using System;
using Android.Content.PM;
using Android.OS;
using Android.Print;
using Java.Lang;
using Java.IO;

namespace ValroNix.Droid.Adapters
{
	public class PdfPrintDocumentAdapter : PrintDocumentAdapter
	{
		string _fileName;
		string _filePath;

		public PdfPrintDocumentAdapter(string fileName, string filePath)
		{
			_fileName = fileName;
			_filePath = filePath;
		}

		public override void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras)
		{
			// A cancelled layout stops here, before any document info is built.
			if (cancellationSignal.IsCanceled)
			{
				callback.OnLayoutCancelled();
				return;
			}

			PrintDocumentInfo di = new PrintDocumentInfo.Builder(_fileName)
				.SetContentType(PrintContentType.Document)
				.Build();

			// Passing true reports that the layout changed, so the framework goes on to request a
			// write.
			callback.OnLayoutFinished(di, true);
		}

		public override void OnWrite(PageRange[] pages, Android.OS.ParcelFileDescriptor destination, CancellationSignal cancellationSignal, WriteResultCallback callback)
		{
			InputStream input = null;
			OutputStream output = null;

			try
			{
				input = new FileInputStream(_filePath);
				output = new FileOutputStream(destination.FileDescriptor);

				byte[] buffer = new byte[1024]; ;
				int bytesRead;

				// Read gives the number of bytes it filled, or -1 at the end of the stream; only
				// that many bytes are written each pass.
				while ((bytesRead = input.Read(buffer)) > 0)
				{
					output.Write(buffer, 0, bytesRead);
				}

				// The whole file is reported as written, whatever range was requested in pages.
				callback.OnWriteFinished(new[]{PageRange.AllPages});
			}
			catch (FileNotFoundException e)
			{
				callback.OnWriteFailed(e.Message);
			}
			catch (System.Exception e)
			{
				callback.OnWriteFailed(e.Message);
			}
			finally
			{
				// Errors while closing are only printed, so they don't replace the result already
				// sent to the callback.
				try
				{
					if (input != null)
					{
						input.Close();
					}

					if (output != null)
					{
						output.Close();
					}
				}
				catch (IOException e)
				{
					e.PrintStackTrace();
				}
			}
		}
	}
}
