using System.Collections.Generic;

/// <summary>A storage call that succeeded: the player ids it was for and the service's response.</summary>
public delegate void MobileStorageOpSuccessHandler(List<string> targetIds, Dictionary<string, object> blobDataResponse);
