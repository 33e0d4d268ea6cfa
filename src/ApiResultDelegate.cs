/// <summary>
/// ApiManager.OnApiResultDelegate: receives the request body and the result of a failed request.
/// </summary>
public delegate void ApiResultDelegate(string postData, ApiHttpResult result);
