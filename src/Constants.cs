/*
 * Holds fixed URLs for the report server and for the per-language web pages. The per-language
 * dictionaries are keyed by the codes de, en and it, and indexing them with any other code throws
 * KeyNotFoundException. Some entries hold a {0} placeholder that is filled by string formatting.
 */
using System.Collections.Generic;

namespace RAMinator
{
    public static class Constants
    {
        public const int URL_INDEX_DE = 0;
        public const int URL_INDEX_EN = 1;
        public const int URL_INDEX_IT = 2;

        /// <summary>
        /// Also serves as the default value of the ReportServer application setting.
        /// </summary>
        public const string URL_ALLARIX_UPLOAD_SERVER = "https://www.vendor-de.example";
        /// <summary>
        /// The paths are relative to the server address, and the query part separates upload, check
        /// and rating.
        /// </summary>
        public const string URL_ALLARIX_UPLOADIF = "/raminatorreport.htm?upload";
        public const string URL_ALLARIX_CHECKIF = "/raminatorreport.htm?check";
        /// <summary>
        /// The {0} placeholder takes the rating value.
        /// </summary>
        public const string URL_ALLARIX_RATING = "/raminatorreport.htm?rating={0}";

        public static readonly Dictionary<string, string> URL_ALLARIX_USAGEINFO = new Dictionary<string, string>
        {
            {"de", "https://www.vendor-de.example/raminator-eula.htm"},
            {"en", "https://www.vendor-intl.example/raminator-eula.htm"},
            {"it", "https://www.vendor-de.example/it/raminator-eula.htm"}
        };

        public static readonly Dictionary<string, string> URL_ALLARIX_CONTACTURL = new Dictionary<string, string>
        {
            {"de", "https://www.vendor-de.example"},
            {"en", "https://www.vendor-intl.example"},
            {"it", "https://www.vendor-de.example/it/"}
        };

        /// <summary>
        /// {0} takes the report id.
        /// </summary>
        public static readonly Dictionary<string, string> URL_ALLARIX_UPLOADFORM = new Dictionary<string, string>
        {
            {"de", "https://www.vendor-de.example/raminatorreport.htm?rid={0}"},
            {"en", "https://www.vendor-intl.example/raminatorreport.htm?rid={0}"},
            {"it", "https://www.vendor-de.example/it/raminatorreport.htm?rid={0}"}
        };

        public static readonly Dictionary<string, string> URL_ALLARIX_RAMINATORURL = new Dictionary<string, string>
        {
            {"de", "https://www.vendor-de.example/raminator"},
            {"en", "https://www.vendor-intl.example/raminator"},
            {"it", "https://www.vendor-de.example/it/raminator"}
        };
    }
}
