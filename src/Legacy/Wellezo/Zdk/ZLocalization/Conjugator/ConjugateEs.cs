/*
 * Holds the Spanish contractions for Conjugator. Example: "de" followed by "el libro" becomes "del
 * libro".
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    public class ConjugateEs : IConjugatorPlugin
    {
        public Dictionary<string, Dictionary<string, object>> Conjugations
        {
            get
            {
                return CONJUGATIONS;
            }
        }

        /// <summary>
        /// The stored contraction is returned unchanged.
        /// </summary>
        public string Conjugate(object conjugation, string value)
        {
            return (string)conjugation;
        }

        private static Dictionary<string, Dictionary<string, object>> CONJUGATIONS = new Dictionary<string, Dictionary<string, object>>{
            {"el", new Dictionary<string, object> {
                {"de", "del"},
                {"a", "al"}
            }}
        };
    }
}
