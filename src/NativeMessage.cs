/*
 * Holds one native event: a type, two integers and a string, built from fields or from
 * '#'-separated text. For success messages, param1 holds 1 or 0 and IsSuccess reads it back.
 */
using System;
using System.Text;

[Serializable]
public struct NativeMessage
{
	public NativeMessageType type;
	public int param1;
	public int param2;
	public string data;

	public NativeMessage( string strParam )
	{
		// Needs exactly four parts: "3#1#0#ok" gives type 3, 1, 0 and "ok". Any other count, such
		// as from a '#' inside data, zeroes all fields.
		string[] param = strParam.Split(new char[]{'#'});
		if( param.Length == 4 )
		{
			this.type = (NativeMessageType)int.Parse(param[0]);
			this.param1 = int.Parse (param[1]);
			this.param2 = int.Parse (param[2]);
			this.data = param[3];
		}
		else
		{
			this.type = 0;
			this.param1 = 0;
			this.param2 = 0;
			this.data = null;
		}
	}

	public NativeMessage( NativeMessageType type, int param1, int param2, string data )
	{
		this.type = type;
		this.param1 = param1;
		this.param2 = param2;
		this.data = data;
	}

	public NativeMessage( NativeMessageType type, bool is_success, int param2, string data )
	{
		this.type = type;
		this.param1 = is_success ? 1 : 0;
		this.param2 = param2;
		this.data = data;
	}


	public bool IsSuccess{ get { return this.param1 != 0; } }
	
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append( "{" );
		sb.Append( "\"type\"=\"" + type + "\"" );
		sb.Append( ",\"param1\"=" + param1 );
		sb.Append( ",\"param2\"=" + param2 );
		sb.Append( ",\"data\"=\"" + data + "\"" );
		sb.Append( "}" );
		return sb.ToString();
	}
}
