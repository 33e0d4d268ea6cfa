/*
 * Extends Uri with query-string lookups. The first call to any of them parses the original string
 * into a dictionary, and later calls reuse it.
 */
using System.Collections.Generic;

public class UriParam : System.Uri
{
	Dictionary<string,string> dic_params;

	public UriParam(string uri)
		:base(uri)
	{
		dic_params = null;
	}

	public string Path {
		get {
			return this.AbsolutePath;
		}
	}

	public string UriString {
		get {
			return this.OriginalString;
		}

	}

	public override string ToString()
	{
		return UriString;
	}


	void MakeParams()
	{
		if(dic_params == null)
		{
			dic_params = new Dictionary<string, string>();
			string url = this.OriginalString.Split('#')[0];
			if( !string.IsNullOrEmpty(url) )
			{
				string[] param_items = url.Split(new char[]{'?','&'});          
				for(int i=0; i<param_items.Length; i++)
				{
					string[] key_value = param_items[i].Split(new char[]{'='});//键值对
					if(key_value.Length == 2)
					{
						// A repeated key keeps its last value.
						dic_params[key_value[0]] = key_value[1];
					}
				}			
			}
		}
	}


	public List<string> GetQeuryKeys()
	{
		MakeParams();
		List<string> keys = new List<string>();

		foreach(KeyValuePair<string, string> kv in dic_params)
		{
			keys.Add( kv.Key );
		}

		return keys;
	}

	public List<string> GetQeuryValues()
	{
		MakeParams();
		List<string> keys = new List<string>();
		
		foreach(KeyValuePair<string, string> kv in dic_params)
		{
			keys.Add( kv.Value );
		}
		
		return keys;
	}


	/// <summary>
	/// Returns null for an empty key or a missing key.
	/// </summary>
	public string GetQueryParam(string key)
	{
		if( string.IsNullOrEmpty(key) )
		{
			return null;
		}

		MakeParams();
		if( dic_params.ContainsKey(key) )
		{
			return dic_params[key];
		}
		return null;
	}

}
