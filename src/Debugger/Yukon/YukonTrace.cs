/*
 * Appends trace lines to a per-weekday text file in the application data directory, but only while
 * the yukondebuglog command-line argument equals 1. One static lock covers the switch check, the
 * file-name setup and the write, so lines from concurrent threads never interleave. Each line
 * carries the managed thread id, a time with ten-thousandths of a second and the formatted
 * message. Write never lets an exception out.
 */
using System;
using System.IO;


using System.Threading;

using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
    /// <summary>
    /// Responsible for tracing Yukon debugging specific information
    /// </summary>
    /// <remarks>Tracing is enabled by the command line argument yukondebuglog with value 1</remarks>
    internal sealed class YukonTrace
    {
        public static object synch = new object();
        private const string element = ("<trace threadid=\"{0}\" timestamp=\"{1}\">{2}</trace>");
        private const string file = @"\yukondebuglog_{0}.txt";
        private static string fileName = null;

        private const string DOC_HEADER = "log";
        private const string LINE = "line";
        private const string ATTR_TIMESTAMP = "timestamp";
        private const string ATTR_THREADID = "threadid";
        private const string ATTR_METHOD = "method";

        private YukonTrace()
        {
        }

        /// <summary>
        /// Writes trace to file yukondebuglog_{day of week}.txt in the application data directory
        /// </summary>
        /// <param name="message">Trace message, supports same parameters as String.Format</param>
        /// <param name="args">Array of paramaters</param>
        internal static void Write(string message, params object[] args)
        {
            // Any exception in the body is swallowed and that line is dropped, including a
            // FormatException from a message whose braces don't match args and any IO error.
            try
            {
                lock (synch)
                {
                    // Checked on every call inside the lock, so the file is written only while the
                    // argument equals 1.
                    if (Global.CommandLineArguments["yukondebuglog"] == "1")
                    {
                        if (fileName == null)
                        {
                            // Computed once and cached: DayOfWeek formats as the day's name, so a
                            // Monday start gives \yukondebuglog_Monday.txt, and a process running
                            // past midnight keeps using that first file.
                            fileName = String.Format(file, DateTime.Now.DayOfWeek);
                            fileName = fileName.Replace(
                                System.IO.Path.GetInvalidPathChars().ToString(), "_");
                        }

                        // Opened in append mode and closed on each call, so lines pile up across
                        // runs that start on the same weekday.
                        using (StreamWriter sw = new StreamWriter(Global.ApplicationDataDirectory + fileName, true))
                        {
                            // Produces, for example, "line threadid=12 timestamp=09:15:02.0412 >>
                            // Attached" for thread 12 and message Attached.
                            sw.WriteLine("{0} {1}={2} {3}={4:HH:mm:ss.ffff} >> {5}",
                                LINE,
                                ATTR_THREADID,
                                Thread.CurrentThread.ManagedThreadId,
                                ATTR_TIMESTAMP,
                                DateTime.Now,
                                String.Format(message, args)
                                );
                            sw.Flush();
                            sw.Close();
                        }
                    }
                }
            }
            catch { }


        }
    }
}
