/*
 * Translates interface text through per-language tables of source text to translated text, which
 * are loaded from XML files. Reload clears the tables and seeds English. It then reads every
 * language file under a "languages" folder beside the executable and picks the current language
 * from the operating system culture. GetString strips punctuation from both ends, translates the
 * core text and puts the punctuation back. Every member shares the static table and the current
 * key, and Current relies on a key already having been set, which Reload does.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Globalization;

namespace MelmeZo
{
    public class Language
    {
        public static string GetString(string LanguageKey, string s)
        {
            // Keys are lowercased, so the key lookup ignores case. An unknown language returns the
            // text untranslated.
            if (!mLanguages.ContainsKey(LanguageKey.ToLower()))
                return s;
            else
                return GetString(mLanguages[LanguageKey.ToLower()], s);
        }

        public static string GetString(string s)
        {
            return GetString(Current, s);
        }

        private static string GetString(Language lan, string s)
        {
            if (s == null)
                return null;
            else
            {
                string Middle;
                string Postfix;
                string Prefix;

                // Trailing punctuation is cut first so that Postfix is exactly the trailing run.
                // Example: "Save?" gives Middle "Save" and Postfix "?".
                Middle = s.TrimEnd('?', '.', ',', ' ', '{', '}', ':');
                Postfix = s.Substring(Middle.Length);
                Middle = Middle.TrimStart('?', '.', ',', ' ', '{', '}', ':');
                // Middle now holds only the core text and Prefix the leading punctuation. Postfix
                // must be taken before this trim, while Middle still ends where the core ends.
                // Example: " {Name}: " gives Prefix " {", core "Name" and Postfix "}: ".
                Prefix = s.Substring(0, s.Length - Middle.Length - Postfix.Length);

                // A core text with no entry comes back unchanged from Value, so the result then
                // equals the input.
                return Prefix + lan.Value(Middle) + Postfix;
            }
        }

        public static string CurrentName
        {
            get { return mtCurrentLanguage; }
            // An unknown language leaves the current one unchanged, unless none has been set yet,
            // in which case it falls back to "en".
            set 
            {
                value = value.ToLower();
                if (mLanguages.ContainsKey(value))
                    mtCurrentLanguage = value;
                else if (mtCurrentLanguage == null)
                    mtCurrentLanguage = "en";
            }
        }

        public static Language Current
        {
            get 
            { 
                // A missing key gets an empty table, so lookups through it return their text
                // unchanged.
                if(!mLanguages.ContainsKey(mtCurrentLanguage))
                    mLanguages.Add(mtCurrentLanguage , new Language());
                return mLanguages[mtCurrentLanguage]; 
            }

        }

        public static IList<Language> Languages
        {
            get { return mLanguages.Values; }
        }

        public static IList<string> LanguageKeys
        {
            get { return mLanguages.Keys; }
        }

        public static IList<string> LanguageNames
        {
            get 
            {
                List<string> l = new List<string>();
 
                // Each language's own table maps its key to its display name, as Reload does for
                // "en" to "English". A language without such an entry shows its bare key.
                foreach (string s in mLanguages.Keys)
                    l.Add(GetString(s, s));

                return l;
            }
        }

        public static void Reload()
        {
            mLanguages.Clear();
            mLanguages.Add("en", new Language());
            mLanguages["en"].AddString("en", "English");

            String LanguageFolder = Path.Combine(Application.StartupPath , "languages");

            if (Directory.Exists(LanguageFolder))
                ReadDirectoryForLanguageFile(new DirectoryInfo(LanguageFolder));

            // This is the two-letter code of the user's culture, such as "de", and it only takes
            // effect if a table for it was loaded.
            CurrentName = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        private static void ReadDirectoryForLanguageFile(DirectoryInfo Path)
        {
            foreach (DirectoryInfo d in Path.GetDirectories())
            {
                ReadDirectoryForLanguageFile(d);
            }

            foreach (FileInfo f in Path.GetFiles("*.xml", SearchOption.AllDirectories))
            {
                XmlDocument Doc=new XmlDocument();
                // With no resolver, the document cannot pull in external entities or DTDs.
                Doc.XmlResolver = null;

                String Contents=File.ReadAllText(f.FullName, Encoding.UTF8);
                
                // Any error while parsing a file, or an install element without a type attribute,
                // abandons the rest of that file. Strings already added from it are kept. Errors
                // from ReadAllText are raised before this block and are not caught.
                try
                {
                    Doc.LoadXml(Contents);

                    foreach (XmlNode n1 in Doc.ChildNodes)
                        if (n1.Attributes != null && n1.Name=="install")
                        {
                            String sType = n1.Attributes["type"].Value;
                            String sLanguage = "";
                            
                            if(n1.Attributes["language"] != null)
                                sLanguage = n1.Attributes["language"].Value.ToLower();

                            if (sType == "language" && sLanguage.Length>0)
                            {
                                // Several files for one language merge into one table.
                                if (!mLanguages.ContainsKey(sLanguage))
                                    mLanguages.Add(sLanguage, new Language());

                                foreach (XmlNode n2 in n1.ChildNodes)
                                    if (n2.Name.Equals("string") && n2.Attributes["name"] != null)
                                    {
                                        mLanguages[sLanguage].AddString(n2.Attributes["name"].Value, n2.InnerText);
                                    }
                            }
                        }
                }
                catch
                {                 
                }
            }
        }

        /// <summary>
        /// Maps this language's source text to its translated text.
        /// </summary>
        SortedList<string, string> mStrings=new SortedList<string,string>();
        /// <summary>
        /// Holds every loaded language, keyed by its lowercased code.
        /// </summary>
        static SortedList<string, Language> mLanguages = new SortedList<string, Language>();
        static string mtCurrentLanguage=null;

        /// <summary>
        /// A repeated name overwrites the earlier entry, so the last file read wins.
        /// </summary>
        private void AddString(string orig, string trans)
        {
            if (!mStrings.ContainsKey(orig))
                mStrings.Add(orig, trans);
            else
                mStrings[orig] = trans;
        }

        private string Value(string orig)
        {
            if (mStrings.ContainsKey(orig))
                return mStrings[orig];
            else
                return orig;
        }
    }
}
