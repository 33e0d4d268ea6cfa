/// <summary>
/// Sign-in kind kept in AuthorizeSign; None is the default when nobody is signed in.
/// </summary>
public enum AuthorizeType
{
	None,
	GameCenter,
}
