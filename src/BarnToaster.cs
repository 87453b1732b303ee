/*
 * Barn toaster that sets its loc key before base Start runs. When the start and target values are
 * both zero, it first seeds them with the barn's current item count.
 */
using UnityEngine;

public class BarnToaster : StorageToaster
{
    protected override void Start()
    {
        _locKey = "Barn_ToasterTotal";

        if (_startValue == 0 &&
            _targetValue == 0)
        {
            _startValue =
                _targetValue = FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Barn);
        }

        base.Start();
    }

    protected override int GetLimit()
    {
        if (null != FarmStorageManager.Instance)
        {
            return FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Barn);
        }
        else
        {
            // With no storage manager, the limit is 0.
            return 0;
        }
    }
}
