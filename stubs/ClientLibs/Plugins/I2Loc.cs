// Replacement of the I2 Localization plug-in (I2.Loc): small working replacement with the members
// that the client scripts call. Translations come from the game's term table, I2Languages.csv beside
// the program (a header line, then "term,text" a line), loaded at first use as I2 loads its language
// source; a term missing from it translates to the term itself.
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static readonly Dictionary<string, string> Terms = Load(Path.Combine(AppContext.BaseDirectory, "I2Languages.csv"));

        private static Dictionary<string, string> Load(string path)
        {
            var terms = new Dictionary<string, string>();
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                int comma = line.IndexOf(',');
                if (comma > 0) terms[line.Substring(0, comma)] = line.Substring(comma + 1);
            }
            return terms;
        }

        public static string GetTranslation(string Term)
        {
            return Term != null && Terms.TryGetValue(Term, out string text) ? text : Term;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }
}
