using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Printing;
using System.Threading.Tasks;

namespace MitsubishiCPD70DW
{
    // Job type mediating communication between Node.js and PrintDocument
    public class Job
    {
        public string Name;
        public int Size;
        public string Status;
        public DateTime TimeJobSubmitted;
    }

    public class Printer
    {
        // Required for connection. Can be overwritten from the Node.js object
        public string printer = "MITSUBISHI CP70D Series(USB)";

        // A function returning an array of all connected printers from our Node host
        public async Task<object> ListPrinters(object input)
        {
            var printers = PrinterSettings.InstalledPrinters;
            string[] toNode = new string[printers.Count];

            int i = 0;
            foreach (var s in printers)
            {
                toNode[i++] = s.ToString();
            }
            
            return toNode;
        }

        // A function returning the queue information singleton from our desired printer
        public async Task<object> Info(object printerName)
        {
            // The printerName argument is ignored. Only the printer field chooses the queue.
            string printer = this.printer;
            
            // Keep the default printer if printer does not validate
            if (!(new PrinterSettings() { PrinterName = printer }).IsValid)
            {
                printer = new PrinterSettings().PrinterName;
            }

            // Grab print queue information from our print server
            PrintServer printServer = new PrintServer();
            PrintQueue printQueue = printServer.GetPrintQueue(printer);

            // Refresh loads the queue's current status before it is returned.
            printQueue.Refresh();

            return printQueue;
        }

        // A function returning an array of print jobs on our desired printer
        public async Task<object> Jobs(object printerName)
        {
            string printer = this.printer;

            // Keep the default printer if printer does not validate
            if (!(new PrinterSettings() { PrinterName = printer }).IsValid)
            {
                printer = new PrinterSettings().PrinterName;
            }

            // Grab print queue information from the print server
            PrintServer printServer = new PrintServer();
            PrintQueue printQueue = printServer.GetPrintQueue(printer);
            PrintJobInfoCollection queueJobs = printQueue.GetPrintJobInfoCollection();

            // Export print queue jobs as an array
            List<Job> toNode = new List<Job>();
            // Each job's status is sent as flag names rather than a number, for the Node host.
            foreach (PrintSystemJobInfo job in queueJobs)
            {
                toNode.Add(new Job()
                {
                    Name = job.Name,
                    Size = job.JobSize,
                    Status = job.JobStatus.ToString(),
                    TimeJobSubmitted = job.TimeJobSubmitted
                });
            }

            return toNode.ToArray();
        }

        // A function printing image at a given location from the desired printer
        public async Task<object> Print(dynamic input)
        {
            // Unlike Info and Jobs, there is no fallback to the default printer here. The
            // configured name is used as it is.
            // Specify printer settings
            PrinterSettings printerSettings = new PrinterSettings()
            {
                PrinterName = this.printer,
                Copies = (short)input.copies
            };

            // Create our document to be printed
            PrintDocument printDocument = new PrintDocument()
            {
                PrinterSettings = printerSettings,
                DocumentName = Guid.NewGuid().ToString()
            };

            // Takes the fifth entry of the resolutions list reported by the driver, so the chosen
            // resolution depends on the driver's ordering and needs at least five entries. It is set on
            // the document's own page settings, which its pages are printed with.
            printDocument.DefaultPageSettings.PrinterResolution = printDocument.PrinterSettings.PrinterResolutions[4];

            // Create our print event handler. Note images are scaled to a fixed working area of the page
            printDocument.PrintPage += (sender, e) =>
            {
                // The file is opened again on every PrintPage call and released at the end of it,
                // so it stays free between pages.
                using (Image image = Image.FromFile((string)input.filename))
                {
                    e.Graphics.PageUnit = GraphicsUnit.Pixel;
                    // PageUnit is Pixel, so this box is in device pixels: 1864 by 1228 starting 4
                    // pixels in from the left edge. The image is stretched to fill it whatever its
                    // own aspect ratio.
                    Rectangle workingArea = new Rectangle(4, 0, 1864, 1228);
                    e.Graphics.DrawImage(image, workingArea);
                }
            };

            printDocument.Print();
            
            // The GUID document name is returned as a way to find this job in the queue.
            return printDocument.DocumentName;
        }
    }
}
