/// <summary>
/// Adds a parsed JSON body and sorts err_code: 1 to 599 is an HTTP status error, 600 and above or
/// negative is an API error, and 0 is neither.
/// </summary>
public class ApiHttpResult : FGHttpResult {
	public ApiHttpResult( byte[] bytes = null, string error_msg = null, int error_code = 0) : base( bytes, error_msg, error_code ){}

	public Newtonsoft.Json.Linq.JObject json{ get;set; }

	public bool isHttpStatusError{ get{ return 0 < this.err_code && this.err_code < 600 ; } }
	public bool isApiError{ get{ return this.err_code >= 600 || this.err_code < 0 ; } }
}
