/*
 * Resolves the UI language. GetLanguage reads a code from the Lang value of REG_APP_CENTER_KEY in
 * the 32-bit HKEY_LOCAL_MACHINE view and falls back to ENG. GetUriPath turns a code into the path
 * of its data.xml under a Language folder in the working directory. The WQL accessor feeds
 * MainWindow's watcher for the same value, and each code check goes through IsLanguageSupport,
 * which matches the seven codes ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace OnOffCharge2
{
    public class MultiLanguagePath
    {
        private const string REG_APP_CENTER_KEY = @"SOFTWARE\NORRANO\AppCenter";
        private const string REG_LANGUAGE_NAME = "Lang";

        /// <summary>
        /// Every supported code has three letters, so longer input is rejected before the list
        /// search.
        /// </summary>
        private const int MAX_LANGUAGE_STRING_LENGTH = 3;

        // support language
        private const string STR_LANGUAGE_ENGLISH = "ENG";
        private const string STR_LANGUAGE_SIMPLE_CHINESE = "CHS";
        private const string STR_LANGUAGE_TRADITIONAL_CHINESE = "CHT";
        private const string STR_LANGUAGE_GERMAN = "GER";
        private const string STR_LANGUAGE_JAPANESE = "JAP";
        private const string STR_LANGUAGE_KOREAN = "KOR";
        private const string STR_LANGUAGE_RUSSIAN = "RUS";
        private const string STR_DEFAULT_LANGUAGE = STR_LANGUAGE_ENGLISH;

        // path
        private const string STR_LANGUAGE_FOLDER_NAME = "Language";
        private const string STR_LANGUAGE_FILE_NAME = "data.xml";

        public void GetWqlSyntaxForRegisterKeyPath(out string pWqlSyntax)
        {
            pWqlSyntax = @"SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_LOCAL_MACHINE' AND KeyPath='SOFTWARE\\NORRANO\\AppCenter' AND ValueName='Lang'";
        }

        /// <summary>
        /// Replaces the caller's list with the seven supported codes, sorted as CHS, CHT, ENG, GER,
        /// JAP, KOR, RUS.
        /// </summary>
        public void GetSupportLanguages(ref List<string> pLanguageList)
        {
            if (pLanguageList.Count > 0)
            {
                pLanguageList.Clear();
            }

            pLanguageList.Add(STR_LANGUAGE_ENGLISH);
            pLanguageList.Add(STR_LANGUAGE_SIMPLE_CHINESE);
            pLanguageList.Add(STR_LANGUAGE_TRADITIONAL_CHINESE);
            pLanguageList.Add(STR_LANGUAGE_GERMAN);
            pLanguageList.Add(STR_LANGUAGE_JAPANESE);
            pLanguageList.Add(STR_LANGUAGE_KOREAN);
            pLanguageList.Add(STR_LANGUAGE_RUSSIAN);
            pLanguageList.Sort();
        }

        /// <summary>
        /// Falls back to ENG for an empty string and for an unsupported code. A missing key, a
        /// missing value or a non-string value also end at ENG, because they raise an exception
        /// that the catch handles.
        /// </summary>
        public void GetLanguage(out string pLanguage)
        {
            String tmpLanguage = string.Empty;

            pLanguage = STR_DEFAULT_LANGUAGE;

            try
            {
                using (RegistryKey localkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey appCenterKey = localkey.OpenSubKey(REG_APP_CENTER_KEY))
                {
                    tmpLanguage = (string)appCenterKey.GetValue(REG_LANGUAGE_NAME);
                }

                if (tmpLanguage.Length == 0)
                {
                    return;
                }

                if (!IsLanguageSupport(tmpLanguage))
                {
                    return;
                }

                // The stored spelling is kept: a registry value "eng" passes the case-insensitive
                // check and is returned as "eng".
                pLanguage = tmpLanguage;
            }
            catch (Exception)
            {
                pLanguage = STR_DEFAULT_LANGUAGE;
            }
        }

        /// <summary>
        /// Rejects empty, over-long or unsupported codes with ArgumentException. It then builds an
        /// absolute path from the working directory, which MainWindow sets to the executable's
        /// folder first; "CHT" under C:\App gives C:\App\Language\CHT\data.xml.
        /// </summary>
        public void GetUriPath(string language, out string uriPath)
        {
            if (language.Length == 0)
            {
                throw new ArgumentException();
            }

            if (language.Length > MAX_LANGUAGE_STRING_LENGTH)
            {
                throw new ArgumentException();
            }

            if (!IsLanguageSupport(language))
            {
                throw new ArgumentException();
            }

            uriPath = Path.Combine(Directory.GetCurrentDirectory(), STR_LANGUAGE_FOLDER_NAME, language, STR_LANGUAGE_FILE_NAME);
        }

        /// <summary>
        /// Builds a relative URI from the same checked parts; for "ENG" the string is
        /// \Language\ENG\data.xml.
        /// </summary>
        public Uri CreateUriClass(string language)
        {
            string uriCreated = string.Empty;

            if (language.Length == 0)
            {
                throw new ArgumentException();
            }

            if (language.Length > MAX_LANGUAGE_STRING_LENGTH)
            {
                throw new ArgumentException();
            }

            if (!IsLanguageSupport(language))
            {
                throw new ArgumentException();
            }

            uriCreated = string.Format("\\{0}\\{1}\\{2}", STR_LANGUAGE_FOLDER_NAME, language, STR_LANGUAGE_FILE_NAME);	
            return new Uri(uriCreated, UriKind.Relative);
        }

        /// <summary>
        /// Empty or over-long input returns false before the list is built. Otherwise the code is
        /// compared, ignoring case, against each supported code until one matches.
        /// </summary>
        private bool IsLanguageSupport(string language)
        {
            bool isSupport = false;
            List<string> supportLanguages = new List<string>();

            if (language.Length == 0)
            {
                return isSupport;
            }

            if (language.Length > MAX_LANGUAGE_STRING_LENGTH)
            {
                return isSupport;
            }

            supportLanguages.Add(STR_LANGUAGE_ENGLISH);
            supportLanguages.Add(STR_LANGUAGE_SIMPLE_CHINESE);
            supportLanguages.Add(STR_LANGUAGE_TRADITIONAL_CHINESE);
            supportLanguages.Add(STR_LANGUAGE_GERMAN);
            supportLanguages.Add(STR_LANGUAGE_JAPANESE);
            supportLanguages.Add(STR_LANGUAGE_KOREAN);
            supportLanguages.Add(STR_LANGUAGE_RUSSIAN);
            supportLanguages.Sort();

            foreach (string supportLanguage in supportLanguages)
            {
                if (string.Compare(language, supportLanguage, true) == 0)
                {
                    isSupport = true;
                    break;
                }

            }

            return isSupport;
        }


    }
}
