/*
 * Looks up localized UI texts by key in an XML document embedded in the assembly, choosing the
 * language from the current thread's culture. The document is loaded lazily on the first LTVAR
 * call, and that same call may overwrite the language. Every named property forwards to LTVAR on
 * each read, so a language change takes effect on the next read. Keys without an entry for the
 * current language come back as a visible placeholder rather than an error.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Reflection;

namespace RAMinator
{
    public static class LT
    {
        /// <summary>
        /// Stored upper-case ("EN", "DE", "IT") and lowered again whenever it is used in lookups or
        /// compared.
        /// </summary>
        private static string LANGID = "EN";
        /// <summary>
        /// Stays null until the first LTVAR call, which is what triggers loading.
        /// </summary>
        private static XmlDocument xml = null;

        /// <summary>
        /// Picks the language from the culture and loads the embedded XML. Because this runs on the
        /// first LTVAR call, a SetLanguage made before that call is overwritten whenever the
        /// culture name is longer than two characters.
        /// </summary>
        private static void ReadRessources()
        {
            string LangCode = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            // Only names longer than two characters change LANGID. The invariant culture ("") or a
            // bare "de" leave the current value. For example, "de-CH" gives "DE" and "fr-FR" gives
            // "EN".
            if (LangCode.Length > 2)
            {
                string LangShort2 = LangCode.Substring(0, 2);
                if (LangShort2 == "it")
                {
                    LANGID = "IT";
                }
                else if (LangShort2 == "de")
                {
                    LANGID = "DE";
                }
                else
                {
                    LANGID = "EN";
                }
            }

            Assembly a = Assembly.GetExecutingAssembly();
            // The resource name is the default namespace plus folder plus file name. If no such
            // resource exists, the stream is null and the StreamReader constructor throws.
            var ress = "RAMinator.Properties.LT_TEXTS.xml";
            using (Stream resFilestream = a.GetManifestResourceStream(ress))
            {
                using (var reader = new StreamReader(resFilestream))
                {
                    var valuesXml = reader.ReadToEnd();
                    xml = new System.Xml.XmlDocument();
                    xml.LoadXml(valuesXml);
                }
            }
        }
        /// <summary>
        /// Callable at any time because it loads the resources itself on first use.
        /// </summary>
        public static string LTVAR(string key)
        {
            if (xml is null)
            {
                ReadRessources();
            }

            // For key IDS_TITEL and LANGID "DE", this queries
            // /root/data[@name='IDS_TITEL']/value[@lang='de']. Only the first matching value is
            // taken.
            var node = xml.SelectSingleNode("/root/data[@name='" + key + "']/value[@lang='" + LANGID.ToLower() + "']");

            // A missing entry returns e.g. "{DE_IDS_TITEL}", so untranslated keys show up on
            // screen instead of throwing. Found text is trimmed of surrounding whitespace.
            return node != null ? node.InnerText.Trim() : "{" + LANGID + "_" + key + "}";
        }
        public static string GetLanguage()
        {
            return LANGID.ToLower();
        }
        /// <summary>
        /// Any string is accepted and upper-cased. A language absent from the XML makes every
        /// lookup return placeholders.
        /// </summary>
        public static void SetLanguage(string LanguageId)
        {
            LANGID = LanguageId.ToUpper();
        }
        /// <summary>
        /// Works from the lower-cased LANGID, so after SetLanguage("fr") this returns "n/a".
        /// </summary>
        public static string LanguageDisplayName
        {
            get
            {
                switch (GetLanguage())
                {
                    case "de":
                        return "Deutsch";
                    case "en":
                        return "English";
                    case "it":
                        return "Italiano";
                    default:
                        return "n/a";
                }
            }
        }
        /// <summary>
        /// Each property runs a fresh XPath lookup on every read; nothing is cached per key.
        /// </summary>
        public static string IDS_REPORT_SLOGAN => LTVAR("IDS_REPORT_SLOGAN");
        public static string IDS_REPORT_ADRLINE1 => LTVAR("IDS_REPORT_ADRLINE1");
        public static string IDS_REPORT_ADRLINE2 => LTVAR("IDS_REPORT_ADRLINE2");
        public static string IDS_REPORT_ADRLINE3 => LTVAR("IDS_REPORT_ADRLINE3");
        public static string IDS_BUTTON_OPEN => LTVAR("IDS_BUTTON_OPEN");
        public static string IDS_BUTTON_OPEN_HELP => LTVAR("IDS_BUTTON_OPEN_HELP");
        public static string IDS_BUTTON_OPENPATH => LTVAR("IDS_BUTTON_OPENPATH");
        public static string IDS_BUTTON_PUBLISH => LTVAR("IDS_BUTTON_PUBLISH");
        public static string IDS_BUTTON_SHOWTRACE => LTVAR("IDS_BUTTON_SHOWTRACE");
        public static string IDS_BUTTON_START => LTVAR("IDS_BUTTON_START");
        public static string IDS_DATA_MANUFACTURER => LTVAR("IDS_DATA_MANUFACTURER");
        public static string IDS_DATA_ONBOARD => LTVAR("IDS_DATA_ONBOARD");
        public static string IDS_DATA_RAM_TOTAL => LTVAR("IDS_DATA_RAM_TOTAL");
        public static string IDS_DATA_RAM_PHY_TOTAL => LTVAR("IDS_DATA_RAM_PHY_TOTAL");
        public static string IDS_DATA_RAM_PHY_AVAIL => LTVAR("IDS_DATA_RAM_PHY_AVAIL");
        public static string IDS_DATA_EMPTYSOCKET => LTVAR("IDS_DATA_EMPTYSOCKET");
        public static string IDS_DATA_PRODUCT => LTVAR("IDS_DATA_PRODUCT");
        public static string IDS_DATENSCHUTZ => LTVAR("IDS_DATENSCHUTZ");
        public static string IDS_ERRMSG_APPSTARTED => LTVAR("IDS_ERRMSG_APPSTARTED");
        public static string IDS_ERR_APIINIT => LTVAR("IDS_ERR_APIINIT");
        public static string IDS_ERR_CREATEFILE => LTVAR("IDS_ERR_CREATEFILE");
        public static string IDS_ERR_DLLEXTRACT1 => LTVAR("IDS_ERR_DLLEXTRACT1");
        public static string IDS_ERR_DLLEXTRACT2 => LTVAR("IDS_ERR_DLLEXTRACT2");
        public static string IDS_ERR_INTERNET => LTVAR("IDS_ERR_INTERNET");
        public static string IDS_ERR_NOAPPVERSION => LTVAR("IDS_ERR_NOAPPVERSION");
        public static string IDS_ERR_NOTMPFILE => LTVAR("IDS_ERR_NOTMPFILE");
        public static string IDS_ERR_NOTMPFOLDER => LTVAR("IDS_ERR_NOTMPFOLDER");
        public static string IDS_ERR_OPENFILE => LTVAR("IDS_ERR_OPENFILE");
        public static string IDS_ERR_OPENTRACE => LTVAR("IDS_ERR_OPENTRACE");
        public static string IDS_ERR_OUTDATED => LTVAR("IDS_ERR_OUTDATED");
        public static string IDS_ERR_OUTDATEDEXIT => LTVAR("IDS_ERR_OUTDATEDEXIT");
        public static string IDS_ERR_REPORTFILE => LTVAR("IDS_ERR_REPORTFILE");
        public static string IDS_ERR_SAFEMODE => LTVAR("IDS_ERR_SAFEMODE");
        public static string IDS_ERR_SVCCONNECT => LTVAR("IDS_ERR_SVCCONNECT");
        public static string IDS_ERR_SVCUPLOAD => LTVAR("IDS_ERR_SVCUPLOAD");
        public static string IDS_ERR_SYSFILEMISSING => LTVAR("IDS_ERR_SYSFILEMISSING");
        public static string IDS_ERR_UPLOADLIMIT => LTVAR("IDS_ERR_UPLOADLIMIT");
        public static string IDS_ERR_VMRUNNING => LTVAR("IDS_ERR_VMRUNNING");
        public static string IDS_IMAGE_GLOBE => LTVAR("IDS_IMAGE_GLOBE");
        public static string IDS_IMAGE_RATINGSTAR => LTVAR("IDS_IMAGE_RATINGSTAR");
        public static string IDS_IMAGE_PROGRESS => LTVAR("IDS_IMAGE_PROGRESS");
        public static string IDS_ERRMSG_TITEL => LTVAR("IDS_ERRMSG_TITEL");
        public static string IDS_ERROR_URL1 => LTVAR("IDS_ERROR_URL1");
        public static string IDS_ERROR_URL2 => LTVAR("IDS_ERROR_URL2");
        public static string IDS_LINK_USAGEINFOS => LTVAR("IDS_LINK_USAGEINFOS");
        public static string IDS_LINK_CONTACT => LTVAR("IDS_LINK_CONTACT");
        public static string IDS_LINK_LANGUAGE => LTVAR("IDS_LINK_LANGUAGE");
        public static string IDS_MAIN_TOPIC => LTVAR("IDS_MAIN_TOPIC");
        public static string IDS_RATING_TITEL => LTVAR("IDS_RATING_TITEL");
        public static string IDS_STATUS_CONNECT => LTVAR("IDS_STATUS_CONNECT");
        public static string IDS_STATUS_INIT => LTVAR("IDS_STATUS_INIT");
        public static string IDS_STATUS_SCANNING => LTVAR("IDS_STATUS_SCANNING");
        public static string IDS_STATUS_SCANNING_STEP1 => LTVAR("IDS_STATUS_SCANNING_STEP1");
        public static string IDS_STATUS_SCANNING_STEP2 => LTVAR("IDS_STATUS_SCANNING_STEP2");
        public static string IDS_STATUS_SCANNING_STEP3 => LTVAR("IDS_STATUS_SCANNING_STEP3");
        public static string IDS_STATUS_SCANNING_STEP4 => LTVAR("IDS_STATUS_SCANNING_STEP4");
        public static string IDS_STATUS_SCANNING_STEP5 => LTVAR("IDS_STATUS_SCANNING_STEP5");
        public static string IDS_STATUS_SCANNING_STEP6 => LTVAR("IDS_STATUS_SCANNING_STEP6");
        public static string IDS_STATUS_SCANNING_STEP7 => LTVAR("IDS_STATUS_SCANNING_STEP7");
        public static string IDS_STATUS_SCANNING_STEP8 => LTVAR("IDS_STATUS_SCANNING_STEP8");
        public static string IDS_STATUS_SCANNING_STEP9 => LTVAR("IDS_STATUS_SCANNING_STEP9");
        public static string IDS_STATUS_SCANNING_STEP10 => LTVAR("IDS_STATUS_SCANNING_STEP10");
        public static string IDS_STATUS_UPLOAD => LTVAR("IDS_STATUS_UPLOAD");
        public static string IDS_TEXT_STEP1 => LTVAR("IDS_TEXT_STEP1");
        public static string IDS_TEXT_STEP2 => LTVAR("IDS_TEXT_STEP2");
        public static string IDS_TEXT_STEP3 => LTVAR("IDS_TEXT_STEP3");
        public static string IDS_TEXT_STEP4 => LTVAR("IDS_TEXT_STEP4");
        public static string IDS_TEXTFINISHED => LTVAR("IDS_TEXTFINISHED");
        public static string IDS_TITEL => LTVAR("IDS_TITEL");
        public static string IDS_TRACE_HINT => LTVAR("IDS_TRACE_HINT");

    }
}
