// Stand-in for System.Printing, the Windows-only print queue API that Mono lacks. It asks CUPS
// through libcups.so.2 for the queue's state and jobs, and holds only the members src/index.cs uses.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.Printing
{
    [Flags]
    public enum PrintJobStatus { None = 0, Paused = 1, Error = 2, Printing = 16, Deleted = 256, Completed = 4096 }

    [Flags]
    public enum PrintQueueStatus { None = 0, Paused = 1, Printing = 1024 }

    public class PrintServer
    {
        /// <summary>
        /// A queue name that CUPS does not know still gives a PrintQueue in this stub, unlike
        /// System.Printing, which throws a PrintQueueException when no such queue exists.
        /// QueueStatus stays None and NumberOfJobs stays 0 here until Refresh is called.
        /// </summary>
        public PrintQueue GetPrintQueue(string printQueueName)
        {
            return new PrintQueue() { Name = printQueueName };
        }
    }

    public class PrintQueue
    {
        public string Name { get; internal set; }
        public PrintQueueStatus QueueStatus { get; private set; }
        public int NumberOfJobs { get; private set; }

        // Loads the queue's printer-state ("3" idle, "4" processing, "5" stopped) and its active jobs
        public void Refresh()
        {
            IntPtr dest = Cups.cupsGetNamedDest(IntPtr.Zero, Name, null);
            if (dest != IntPtr.Zero)
            {
                Cups.Dest d = Marshal.PtrToStructure<Cups.Dest>(dest);
                string state = Marshal.PtrToStringAnsi(Cups.cupsGetOption("printer-state", d.num_options, d.options));
                QueueStatus = state == "5" ? PrintQueueStatus.Paused : state == "4" ? PrintQueueStatus.Printing : PrintQueueStatus.None;
                Cups.cupsFreeDests(1, dest);
            }
            NumberOfJobs = GetPrintJobInfoCollection().Count;
        }

        // CUPS job states 3 to 9: pending, held, processing, stopped, canceled, aborted, completed
        static readonly PrintJobStatus[] JobStates = { PrintJobStatus.None, PrintJobStatus.Paused, PrintJobStatus.Printing,
            PrintJobStatus.Error, PrintJobStatus.Deleted, PrintJobStatus.Error, PrintJobStatus.Completed };

        public PrintJobInfoCollection GetPrintJobInfoCollection()
        {
            PrintJobInfoCollection jobs = new PrintJobInfoCollection();
            IntPtr list;
            int count = Cups.cupsGetJobs(out list, Name, 0, 0);
            for (int i = 0; i < count; i++)
            {
                Cups.Job job = Marshal.PtrToStructure<Cups.Job>(list + i * Marshal.SizeOf<Cups.Job>());
                jobs.Add(new PrintSystemJobInfo()
                {
                    Name = Marshal.PtrToStringAnsi(job.title),
                    JobSize = job.size * 1024,
                    JobStatus = JobStates[job.state - 3],
                    TimeJobSubmitted = DateTimeOffset.FromUnixTimeSeconds(job.creation_time).UtcDateTime
                });
            }
            Cups.cupsFreeJobs(count, list);
            return jobs;
        }
    }

    public class PrintJobInfoCollection : List<PrintSystemJobInfo>
    {
    }

    public class PrintSystemJobInfo
    {
        public string Name { get; internal set; }
        public int JobSize { get; internal set; }
        public PrintJobStatus JobStatus { get; internal set; }
        public DateTime TimeJobSubmitted { get; internal set; }
    }

    static class Cups
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct Job
        {
            public int id;
            public IntPtr dest, title, user, format;
            public int state, size, priority;
            public long completed_time, creation_time, processing_time;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct Dest
        {
            public IntPtr name, instance;
            public int is_default, num_options;
            public IntPtr options;
        }

        [DllImport("libcups.so.2")]
        internal static extern int cupsGetJobs(out IntPtr jobs, string name, int myjobs, int whichjobs);

        [DllImport("libcups.so.2")]
        internal static extern void cupsFreeJobs(int num_jobs, IntPtr jobs);

        [DllImport("libcups.so.2")]
        internal static extern IntPtr cupsGetNamedDest(IntPtr http, string name, string instance);

        [DllImport("libcups.so.2")]
        internal static extern IntPtr cupsGetOption(string name, int num_options, IntPtr options);

        [DllImport("libcups.so.2")]
        internal static extern void cupsFreeDests(int num_dests, IntPtr dests);
    }
}
