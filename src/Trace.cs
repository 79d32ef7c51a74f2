/*
 * Writes a plain-text log, report.log, in the executable's folder and shows errors to the user.
 * StartTrace opens the log and overwrites it; until then, and after StopTrace, Write does nothing.
 * StopTrace closes the log and can delete it. ShowException shows the detailed DialogError when
 * the log file exists, and otherwise a message box.
 */
using RAMinator.ViewModel;
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using System.Runtime.CompilerServices;

namespace RAMinator
{
    public static class Trace
    {
        private const string TRACEFILENAME = "report.log";

        private static string fileNameTrace;
        private static StreamWriter fhTrace;

        public static void StartTrace()
        {
            string myPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            fileNameTrace = Path.Combine(myPath, TRACEFILENAME);
            try
            {
                // append false truncates any log left by an earlier run.
                fhTrace = new StreamWriter(fileNameTrace, false);
                string DateStr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");            
                Write("Initialized: " + DateStr);
            }
            catch (Exception ex)
            {
                // Reset so IsActive stays false; the error is rethrown with a localized message
                // that contains the path.
                fhTrace = null;
                throw new Exception(String.Format(LT.IDS_ERR_CREATEFILE, fileNameTrace), ex);
            }
        }

        /// <summary>
        /// Does nothing when no trace is open, and in that case the file is not deleted either.
        /// </summary>
        public static void StopTrace(bool DeleteFile = false)
        {
            if (fhTrace != null)
            {
                fhTrace.Close();
                fhTrace = null;
                if (DeleteFile)
                {
                    File.Delete(fileNameTrace);
                }
            }
        }

        public static bool IsActive()
        {
            return fhTrace != null;
        }

        public static string GetFileName()
        {
            return fileNameTrace;
        }

        public static void Write(string Text)
        {
            if (fhTrace != null)
            {
                // Text may stay in the writer's buffer until StopTrace closes it.
                fhTrace.Write(Text + "\r\n");
            }
        }

        public static void Write(Exception e)
        {
            if (IsActive())
            {
                // A UserErrorException is logged with its message id in front of the text.
                if (e is UserErrorException)
                {
                    Trace.Write("*** " + (e as UserErrorException).MessageForTrace);
                }
                else
                {
                    Trace.Write("*** " + e.Message);
                }
            }
        }

        public static void ShowException(Exception ex)
        {
            // A failed scan has already written the exception and closed the trace, and keeps the
            // log file, so DialogError is shown whenever that file is there.
            if (File.Exists(fileNameTrace))
            {
                Write(ex);
                // While the trace is still open, closing flushes the exception line to disk before
                // DialogError is shown.
                StopTrace();
                RAMinator.DialogError dlg = new RAMinator.DialogError(ex);
                dlg.ShowDialog();
            }
            else
            {
                // Also taken before StartTrace, when the file name is still null, because
                // File.Exists returns false for null.
                ShowErrorMessage(ex.Message);
            }
        }

        public static void ShowErrorMessage(string msg)
        {
            MessageBox.Show(msg, LT.IDS_ERRMSG_TITEL, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
