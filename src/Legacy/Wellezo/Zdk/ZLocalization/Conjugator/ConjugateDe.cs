/*
 * Holds the German table of article and preposition contractions for Conjugator. The outer key is
 * the article that starts the following text. The inner key is the preceding preposition, and the
 * value is the contracted form.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    public class ConjugateDe : IConjugatorPlugin
    {
        public Dictionary<string, Dictionary<string, object>> Conjugations
        {
            get
            {
                return CONJUGATIONS;
            }
        }

        /// <summary>
        /// Every German value is a plain string, so the contraction is returned as stored. Example:
        /// "zu" before "die Schule" gives "zur", producing "zur Schule".
        /// </summary>
        public string Conjugate(object conjugation, string value)
        {
            return (string)conjugation;
        }

        private static Dictionary<string, Dictionary<string, object>> CONJUGATIONS = new Dictionary<string, Dictionary<string, object>>{
            {"der", new Dictionary<string, object> {
                {"an", "am"},
                {"bei", "beim"},
                {"in", "im"},
                {"von", "vom"},
                {"zu", "zum"}
            }},
            {"die", new Dictionary<string, object> {
                {"zu", "zur"}
            }},
            {"das", new Dictionary<string, object> {
                {"an", "ans"},
                {"in", "ins"},
                {"zu", "zum"},
                {"von", "vom"},
                {"bei", "beim"}
            }},
            {"dem", new Dictionary<string, object> {
                {"an", "am"},
                {"bei", "beim"},
                {"in", "im"},
                {"von", "vom"},
                {"zu", "zum"}
            }}
        };
    }
}
