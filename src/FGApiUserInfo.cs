/// <summary>
/// Callback delivering an ApiUserInfo payload alongside its ApiHttpResult.
/// </summary>
public delegate void FGApiUserInfo(ApiUserInfo api_data, ApiHttpResult result);
