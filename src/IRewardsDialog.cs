using System;
using System.Collections.Generic;

/// <summary>
/// A dialog that shows a prize box's rewards and calls onClose when it closes.
/// </summary>
public interface IRewardsDialog
{
	void SetRewards(string icon, string visual3D, List<KeyValuePair<string, int>> rewards, Action onClose);
}
