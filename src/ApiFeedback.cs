/*
 * Shapes a battle feedback report for JSON. ApiFeedback carries the version, user, turn and HP
 * values and holds one ApiFeedbackUnit per unit with its damage, hit and ultimate-use counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using jp.wag.sampleClassLibrary;

[Serializable]
public class ApiFeedback {
	[JsonProperty("ver")]
	public	string 			ver;
	[JsonProperty("userOid")]
	public	long 			userOid;
	[JsonProperty("turn")]
	public	int 			turn;
	[JsonProperty("userMaxHP")]
	public	int 			userMaxHP;
	[JsonProperty("userHP")]
	public	int 			userHP;
	/// <summary>
	/// This list has no JsonProperty, so Json.NET uses the field name "list" as its key. It starts
	/// as an empty list rather than null.
	/// </summary>
	public	List<ApiFeedbackUnit> list = new List<ApiFeedbackUnit>();
}

public class ApiFeedbackUnit {
	[JsonProperty("userOid")]
	public	long 			userOid;
	[JsonProperty("oid")]
	public	long 			oid;
	[JsonProperty("totDamage")]
	public	long 			totDamage;
	[JsonProperty("maxDamage")]
	public	long 			maxDamage;
	[JsonProperty("totHit")]
	public	long 			totHit;
	[JsonProperty("maxHit")]
	public	long 			maxHit;
	[JsonProperty("accHit")]
	public	long 			accHit;
	[JsonProperty("useUltimateCount")]
	public	int 			useUltimateCount;
}
