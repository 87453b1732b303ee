/*
 * Holds the Portuguese contractions of de, em, por and a with the definite articles, for
 * Conjugator. Example: "em" before "a casa" gives "na casa", and "a" before "as ruas" gives "às
 * ruas".
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    public class ConjugatePt : IConjugatorPlugin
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
            {"o", new Dictionary<string, object> {
                {"de", "do"},
                {"em", "no"},
                {"por", "pelo"},
                {"a", "ao"}
            }},
            {"a", new Dictionary<string, object> {
                {"de", "da"},
                {"em", "na"},
                {"por", "pela"},
                {"a", "à"}
            }},
            {"os", new Dictionary<string, object> {
                {"de", "dos"},
                {"em", "nos"},
                {"por", "pelos"},
                {"a", "aos"}
            }},
            {"as", new Dictionary<string, object> {
                {"de", "das"},
                {"em", "nas"},
                {"por", "pelas"},
                {"a", "às"}
            }}
        };
    }
}
