using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;
using ModelRisk_StandAlone;

namespace CyvaTra
{
    /// <summary>
    /// Switches the UI language of the current thread: to the user's language while localized
    /// text is built, back to English for the rest of the work.
    /// </summary>
    public static class LangUI_Handler
    {
        // The UI language the program started with.
        private static readonly CultureInfo m_LocaleUICulture = Thread.CurrentThread.CurrentUICulture;
        private static readonly CultureInfo m_EnglishUICulture = new CultureInfo("en-US");

        public static void SwitchToLocale()
        {
            Thread.CurrentThread.CurrentUICulture = m_LocaleUICulture;
        }

        public static void SwitchToEnglish()
        {
            Thread.CurrentThread.CurrentUICulture = m_EnglishUICulture;
        }
    }

    /// <summary>
    /// UI text written in English in the code, shown in the current UI language.
    /// </summary>
    public static class LangUI
    {
        // English text -> name of its Localization entry, read once from the neutral resources.
        private static Dictionary<string, string> m_Names;

        /// <summary>
        /// Returns the Localization entry whose English text is s, in the current UI language;
        /// text with no entry comes back as it is. The context names the part of the UI the text
        /// belongs to (e.g. "Ribbon"); all parts share the one Localization table.
        /// </summary>
        public static string StoLC(string s, string context = "")
        {
            if (string.IsNullOrEmpty(s))
                return s;

            if (m_Names == null)
            {
                var names = new Dictionary<string, string>();
                ResourceSet set = Localization.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
                foreach (DictionaryEntry entry in set)
                {
                    if (entry.Value is string text && !names.ContainsKey(text))
                        names.Add(text, (string)entry.Key);
                }
                m_Names = names;
            }

            return m_Names.TryGetValue(s, out string name)
                ? Localization.ResourceManager.GetString(name, Thread.CurrentThread.CurrentUICulture) ?? s
                : s;
        }
    }
}
