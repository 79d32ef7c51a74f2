/*
 * Talks to the report server configured in settings through one shared HttpClient: a version
 * check, a rating submission, a report upload and opening web pages. Server URLs are built from
 * the ReportServer setting plus constants. None of these methods let exceptions escape. Failures
 * become an empty string, false or null, and for all but CheckVersion an error message is shown
 * via Trace.ShowErrorMessage.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace RAMinator
{
    public static class OnlineHandler
    {
        /// <summary>
        /// One instance is reused for every request instead of being created per call.
        /// </summary>
        static HttpClient client = new HttpClient();
        /// <summary>
        /// 100 * 1024 = 102400 bytes, so a 120 KB report is rejected before any network traffic.
        /// </summary>
        const uint MAX_UPLOAD_SIZE = 100 * 1024;
        public static async Task<string> CheckVersion()
        {
            string versionCheck = string.Empty;
            try
            {
                string appvers = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                string url = Properties.Settings.Default.ReportServer + Constants.URL_ALLARIX_CHECKIF + String.Format("&v={0}", appvers);
                // No body is posted; the version travels in the query string.
                var response = await client.PostAsync(url, null);
                // A status other than success, such as an error page, counts as a failure.
                response.EnsureSuccessStatusCode();
                versionCheck = await response.Content.ReadAsStringAsync();
            }
            catch
            {

            }
            // Empty when the request failed or threw, so callers cannot tell a failure apart from
            // an empty reply.
            return versionCheck;
        }
        public static async Task<bool> SendRating(int count)
        {
            try
            {
                string url = Properties.Settings.Default.ReportServer + String.Format(Constants.URL_ALLARIX_RATING, count);
                var response = await client.PostAsync(url, null);
                // The body is read before the status check; only an empty body or the literal
                // "error" is rejected besides a failed status.
                string result = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(String.Format(LT.IDS_ERR_SVCUPLOAD, response.StatusCode));
                }

                if (result.Length == 0)
                {
                    // Empty and "error" replies are reported with the fixed codes 459 and 460
                    // formatted into the upload error text.
                    throw new Exception(String.Format(LT.IDS_ERR_SVCUPLOAD, 459));
                }

                if (result == "error")
                {
                    throw new Exception(String.Format(LT.IDS_ERR_SVCUPLOAD, 460));
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as HttpClient network errors carry an inner exception, whose
                // text is appended so the real cause is shown.
                if (ex.InnerException == null)
                {
                    Trace.ShowErrorMessage(ex.Message);
                }
                else
                {
                    Trace.ShowErrorMessage(String.Format(LT.IDS_ERR_SVCUPLOAD, ex.Message + " " + ex.InnerException.Message));
                }
                return false;
            }
            return true;
        }
        public static async Task<string> UploadReport(string Path, Dictionary<string, string> PostVars)
        {
            string ReportId;
            try
            {
                // FileInfo.Length throws for a missing file, which ends up in the catch and
                // returns null.
                long FileSize = new System.IO.FileInfo(Path).Length;

                if (FileSize > MAX_UPLOAD_SIZE)
                {
                    throw new Exception(LT.IDS_ERR_UPLOADLIMIT);
                }

                MultipartFormDataContent form = new MultipartFormDataContent();
                foreach (KeyValuePair<string, string> entry in PostVars)
                {
                    // Each entry becomes a form field with its key prefixed, e.g. key "CPU" is
                    // sent as "SI_CPU".
                    form.Add(new StringContent(entry.Value), "SI_" + entry.Key);
                }

                byte[] file_bytes = File.ReadAllBytes(Path);
                // The file is read into memory in full and sent under the field "resultfile" with
                // file name "report.txt", whatever the local name is.
                form.Add(new ByteArrayContent(file_bytes, 0, file_bytes.Length), "resultfile", "report.txt");

                string url = Properties.Settings.Default.ReportServer + Constants.URL_ALLARIX_UPLOADIF;
                var response = await client.PostAsync(url, form);
                // The response body is taken as the report id. A successful result is a non-empty
                // string of at most 32 characters.
                ReportId = await response.Content.ReadAsStringAsync();
                
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(String.Format(LT.IDS_ERR_SVCUPLOAD, response.StatusCode));
                }
                
                if (ReportId.Length == 0)
                {
                    throw new Exception(String.Format(LT.IDS_ERR_SVCUPLOAD, 459));
                }

                if (ReportId.Length > 32)
                {
                    throw new Exception(String.Format(LT.IDS_ERR_SVCUPLOAD, 460));
                }
            }
            catch (Exception ex)
            {
                if (ex.InnerException == null)
                {
                    Trace.ShowErrorMessage(ex.Message);
                }
                else
                {
                    Trace.ShowErrorMessage(String.Format(LT.IDS_ERR_SVCUPLOAD, ex.Message + " " + ex.InnerException.Message));
                }
                return null;
            }
            return ReportId;
        }
       
        public static void ShowWebPage(string Url)
        {
            try
            {
                // Errors while starting the browser or handler are shown as a message rather than
                // thrown.
                Process.Start(new ProcessStartInfo(Url));
            }
            catch (Exception ex)
            {
                Trace.ShowErrorMessage(ex.Message);
            }
        }
    }
}
