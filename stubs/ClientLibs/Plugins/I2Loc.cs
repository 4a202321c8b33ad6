// Replacement of the I2 Localization plug-in (I2.Loc): small working replacement with the members
// that the client scripts call. Translations come from a term table that the host fills; a term
// missing from it translates to the term itself.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static readonly Dictionary<string, string> Terms = new Dictionary<string, string>();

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
