namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    /// <summary>
    /// Joins a preposition to a replacement, merging it with the replacement's leading article
    /// where the language contracts them.
    /// </summary>
    public interface IConjugator
    {
        string Format(string antecedent, string replacement, bool useSpace);
    }
}
