using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    /// <summary>
    /// Builds the conjugator for a locale's language from the plugins the game ships; languages
    /// without contractions get none.
    /// </summary>
    public class ConjugatorFactory
    {
        private static Dictionary<string, Type> plugins = new Dictionary<string, Type> {
            { "de", typeof(ConjugateDe) },
            { "es", typeof(ConjugateEs) },
            { "fr", typeof(ConjugateFr) },
            { "it", typeof(ConjugateIt) },
            { "pt", typeof(ConjugatePt) }
        };

        /// <summary>
        /// A fresh conjugator for the locale's language, or null where the language has no plugin.
        /// </summary>
        public static IConjugator NewConjugator(ILocale locale)
        {
            string code = locale != null ? locale.Code : null;
            Type pluginType;
            if (code == null || code.Length < 2 || !plugins.TryGetValue(code.Substring(0, 2), out pluginType))
            {
                return null;
            }
            Conjugator conjugator = new Conjugator();
            conjugator.Plugin = (IConjugatorPlugin)Activator.CreateInstance(pluginType);
            return conjugator;
        }
    }
}
