/*
 * JSON-mapped record pairing an id with a pattern string.
 */
using UnityEngine;
using System;

[Serializable]
public class ExPattern	// ex) 10H, 12D
{
	[Newtonsoft.Json.JsonProperty("id")]
	public int id;

	[Newtonsoft.Json.JsonProperty("patt")]
	public string pattern;
}
