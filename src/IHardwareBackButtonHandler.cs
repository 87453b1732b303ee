/// <summary>
/// A component that hears the device's back button; it may clear the flags to stop the default
/// handling.
/// </summary>
public interface IHardwareBackButtonHandler
{
	void OnHardwareBackButtonPressed(ref BackButtonFlags flags);
}
