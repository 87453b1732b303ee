/// <summary>A storage call that failed: the status code and its details.</summary>
public delegate void MobileStorageOpErrorHandler(string statusCode, string statusDetail);
