/// <summary>
/// String helpers, usable as extensions or as static calls.
/// </summary>
public static class StringExtension
{
	/// <summary>
	/// The first length characters, or the whole string when it is shorter: "abc" and 5 give "abc".
	/// </summary>
	public static string SubstringFirst(this string text, int length)
	{
		if (length >= text.Length)
		{
			return text;
		}
		return text.Substring(0, length);
	}
}
