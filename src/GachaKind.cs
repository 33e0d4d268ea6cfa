/*
 * Serializable gacha kinds numbered 0–4; explicit values keep serialized numbers fixed across
 * edits.
 */
using System;
using UnityEngine;

[Serializable]
[Beebyte.Obfuscator.Skip]
public enum GachaKind
{
	FRIENDGACHA = 0,		/* フレンドガチャ */
	BASEPRIMIUMGACHA = 1,	/* 基本プレミアムガチャ */
	EXTRABATMANGACHA = 2,	/* エキストラバットマンガチャ */
	FIXGRADEGACHA = 3,		/* 確率固定ガチャ */
	VIPGACHA = 4,		/* VIPガチャ */
}
