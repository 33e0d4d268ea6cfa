/*
 * Languages numbered from 0; None is -1, so default(LanguageCode) is Taiwan.
 */
using UnityEngine;

public enum LanguageCode
{
	None = -1,
	Taiwan,
	English,
	Korea,
	Thailand,
	China,
}
