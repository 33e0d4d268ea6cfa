/// <summary>
/// Callback delivering an ApiGameVersion payload alongside its ApiHttpResult.
/// </summary>
public delegate void FGApiGameVersion(ApiGameVersion api_data, ApiHttpResult result);
