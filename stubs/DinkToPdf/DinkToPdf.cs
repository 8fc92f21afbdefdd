// Stand-in for the DinkToPdf package, which no registry here serves: only the members that the
// dashboard calls. The converter hands the HTML to Debian's wkhtmltopdf program (apt package
// wkhtmltopdf) and returns the PDF that it writes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DinkToPdf.Contracts;

namespace DinkToPdf.Contracts
{
    public interface IDocument
    {
    }

    public interface IConverter
    {
        byte[] Convert(IDocument document);
    }
}

namespace DinkToPdf
{
    public enum Orientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// This stub has only A4 and A5, while DinkToPdf's PaperKind offers many more paper sizes.
    /// </summary>
    public enum PaperKind
    {
        A4,
        A5
    }

    public class GlobalSettings
    {
        public Orientation Orientation { get; set; }
        public PaperKind PaperSize { get; set; }
    }

    public class ObjectSettings
    {
        public string HtmlContent { get; set; }
    }

    public class HtmlToPdfDocument : IDocument
    {
        public GlobalSettings GlobalSettings { get; set; } = new GlobalSettings();
        public List<ObjectSettings> Objects { get; } = new List<ObjectSettings>();
    }

    public class PdfTools
    {
    }

    public class SynchronizedConverter : IConverter
    {
        private static readonly object Gate = new object();

        /// <summary>
        /// The tools argument is ignored here. In DinkToPdf the converter uses it to load and drive
        /// the native wkhtmltox library, while this stub starts the wkhtmltopdf program instead.
        /// </summary>
        public SynchronizedConverter(PdfTools tools)
        {
        }

        /// <summary>
        /// One wkhtmltopdf run per document, one at a time; the objects' HTML becomes its pages in
        /// order.
        /// </summary>
        public byte[] Convert(IDocument document)
        {
            var doc = (HtmlToPdfDocument)document;
            var dir = Directory.CreateTempSubdirectory("dinktopdf").FullName;
            try
            {
                var start = new ProcessStartInfo("wkhtmltopdf") { RedirectStandardError = true, RedirectStandardOutput = true };
                foreach (var arg in new[] { "--quiet", "--encoding", "utf-8", "--orientation", doc.GlobalSettings.Orientation.ToString(), "--page-size", doc.GlobalSettings.PaperSize.ToString() })
                {
                    start.ArgumentList.Add(arg);
                }
                for (int i = 0; i < doc.Objects.Count; i++)
                {
                    var page = Path.Combine(dir, i + ".html");
                    File.WriteAllText(page, doc.Objects[i].HtmlContent);
                    start.ArgumentList.Add(page);
                }
                var output = Path.Combine(dir, "out.pdf");
                start.ArgumentList.Add(output);
                lock (Gate)
                {
                    using var process = Process.Start(start);
                    process.StandardOutput.ReadToEnd();
                    var error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (!File.Exists(output))
                    {
                        throw new InvalidOperationException("wkhtmltopdf: " + error);
                    }
                }
                return File.ReadAllBytes(output);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
