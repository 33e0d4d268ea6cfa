/*
 * Device language codes 1 through 6; no member has 0, the default.
 */
using UnityEngine;

public enum LanguageDevice
{
	lang_kr = 0x01,
	lang_tw = 0x02,
	lang_th = 0x03,
	lang_jp = 0x04,
	lang_en = 0x05,
	lang_zh = 0x06,
};
