using System.Text;

/// <summary>
/// The result of one HTTP request: the body as text and an error code with its message. The code
/// is 0 on success; err_code and errorCode are the same value.
/// </summary>
public class FGHttpResult
{
	public int err_code;

	private string error_msg;
	private string result_text;

	public FGHttpResult(byte[] bytes, string error_msg, int error_code)
	{
		if (bytes != null)
		{
			result_text = Encoding.UTF8.GetString(bytes);
		}

		this.error_msg = error_msg;
		err_code = error_code;
	}

	public bool isSuccess
	{
		get { return err_code == 0; }
	}

	public bool isError
	{
		get { return err_code != 0; }
	}

	public int errorCode
	{
		get { return err_code; }
		set { err_code = value; }
	}

	public string errorMsg
	{
		get { return error_msg; }
		set { error_msg = value; }
	}

	public string text
	{
		get { return result_text; }
		set { result_text = value; }
	}
}
