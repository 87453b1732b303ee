// Stands in for the maker's SDK social network numbers (SnTypes): Facebook is network 1.
public enum SnTypes
{
	FACEBOOK = 1
}
