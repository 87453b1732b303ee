using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    /// <summary>
    /// One language's table of article and preposition contractions.
    /// </summary>
    public interface IConjugatorPlugin
    {
        /// <summary>
        /// Article, then preposition, then the merged form (a string, or a choice the plugin
        /// resolves in Conjugate).
        /// </summary>
        Dictionary<string, Dictionary<string, object>> Conjugations { get; }

        string Conjugate(object conjugation, string val);
    }
}
