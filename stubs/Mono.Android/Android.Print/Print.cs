// Stand-in for Android.Print: PrintManager.Print runs the document adapter as the print spooler does, on
// the main looper (start, layout, write all pages, finish). The phone prints to PDF: the document the
// adapter writes goes to a file under the phone's data folder (Printed/<job name>.pdf), which
// ActivityThread.Printed lists once the adapter reports it written.
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;

namespace Android.Print
{
    public class PrintManager : Java.Lang.Object
    {
        internal PrintManager()
        {
        }

        /// <summary>
        /// Here nothing is returned and no print dialog appears, while Android's Print returns a
        /// PrintJob and lets the user choose the printer.
        /// </summary>
        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            var main = new Handler(Looper.MainLooper);
            main.Post(() =>
            {
                documentAdapter.OnStart();
                var signal = new CancellationSignal();
                documentAdapter.OnLayout(null, attributes ?? new PrintAttributes(), signal, new Layout(info => main.Post(() =>
                {
                    var folder = System.IO.Path.Combine(ActivityThread.DataDir, "Printed");
                    Directory.CreateDirectory(folder);
                    var name = new string(printJobName.Select(c => System.IO.Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
                    var path = System.IO.Path.Combine(folder, name + ".pdf");
                    var destination = new ParcelFileDescriptor(new FileStream(path, FileMode.Create, FileAccess.Write));
                    documentAdapter.OnWrite(new[] { PageRange.AllPages }, destination, signal, new Write(written =>
                    {
                        destination.Close();
                        if (written)
                        {
                            ActivityThread.Printed.Add(path);
                        }
                        else
                        {
                            File.Delete(path);
                        }
                        documentAdapter.OnFinish();
                    }));
                }), documentAdapter.OnFinish), new Bundle());
            });
        }

        sealed class Layout : PrintDocumentAdapter.LayoutResultCallback
        {
            readonly System.Action<PrintDocumentInfo> _finished;
            readonly System.Action _stopped;

            public Layout(System.Action<PrintDocumentInfo> finished, System.Action stopped)
            {
                _finished = finished;
                _stopped = stopped;
            }

            public override void OnLayoutFinished(PrintDocumentInfo info, bool changed) => _finished(info);

            public override void OnLayoutCancelled() => _stopped();
        }

        sealed class Write : PrintDocumentAdapter.WriteResultCallback
        {
            readonly System.Action<bool> _done;

            public Write(System.Action<bool> done)
            {
                _done = done;
            }

            public override void OnWriteFinished(PageRange[] pages) => _done(true);

            public override void OnWriteFailed(string error) => _done(false);
        }
    }

    /// <summary>Lays out and writes a document to print, when the print spooler asks.</summary>
    public abstract class PrintDocumentAdapter : Java.Lang.Object
    {
        public virtual void OnStart()
        {
        }

        public abstract void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, CancellationSignal cancellationSignal, LayoutResultCallback callback, Bundle extras);

        public abstract void OnWrite(PageRange[] pages, ParcelFileDescriptor destination, CancellationSignal cancellationSignal, WriteResultCallback callback);

        public virtual void OnFinish()
        {
        }

        /// <summary>
        /// Only finished and cancelled exist here, while Android's callback also has
        /// OnLayoutFailed.
        /// </summary>
        public abstract class LayoutResultCallback : Java.Lang.Object
        {
            internal LayoutResultCallback()
            {
            }

            public virtual void OnLayoutFinished(PrintDocumentInfo info, bool changed)
            {
            }

            public virtual void OnLayoutCancelled()
            {
            }
        }

        /// <summary>
        /// Only finished and failed exist here, while Android's callback also has OnWriteCancelled.
        /// </summary>
        public abstract class WriteResultCallback : Java.Lang.Object
        {
            internal WriteResultCallback()
            {
            }

            public virtual void OnWriteFinished(PageRange[] pages)
            {
            }

            public virtual void OnWriteFailed(string error)
            {
            }
        }
    }

    /// <summary>Paper, resolution and margins: this phone's PDF printer uses its defaults.</summary>
    public class PrintAttributes : Java.Lang.Object
    {
        internal PrintAttributes()
        {
        }
    }

    public enum PrintContentType
    {
        Document = 0
    }

    public sealed class PrintDocumentInfo : Java.Lang.Object
    {
        PrintDocumentInfo(string name, PrintContentType contentType)
        {
            Name = name;
            ContentType = contentType;
        }

        public string Name { get; }

        public PrintContentType ContentType { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly string _name;
            PrintContentType _contentType;

            public Builder(string name)
            {
                _name = name;
            }

            public Builder SetContentType(PrintContentType type)
            {
                _contentType = type;
                return this;
            }

            public PrintDocumentInfo Build() => new PrintDocumentInfo(_name, _contentType);
        }
    }

    public sealed class PageRange : Java.Lang.Object
    {
        PageRange(int start, int end)
        {
            Start = start;
            End = end;
        }

        public static PageRange AllPages { get; } = new PageRange(0, int.MaxValue);

        public int Start { get; }

        public int End { get; }
    }
}

namespace Android.OS
{
    /// <summary>Tells long work that it was cancelled.</summary>
    public sealed class CancellationSignal : Java.Lang.Object
    {
        /// <summary>
        /// Nothing in this stub ever sets this, and the class has no Cancel or SetOnCancelListener,
        /// both of which Android's signal has.
        /// </summary>
        public bool IsCanceled { get; private set; }
    }

    /// <summary>An open file handed from one process to another.</summary>
    public class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(System.IO.Stream stream)
        {
            FileDescriptor = new Java.IO.FileDescriptor(stream);
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public void Close() => FileDescriptor.Stream.Dispose();
    }
}
