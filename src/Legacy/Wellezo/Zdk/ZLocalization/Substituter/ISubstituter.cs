namespace Legacy.Wellezo.Zdk.ZLocalization.Substituter {

/// <summary>
/// Language rules that change a word in place, such as its possessive form.
/// </summary>
public interface ISubstituter {
  string MakePossessive(string input);
}

}
