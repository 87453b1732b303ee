// Stands in for the maker's SDK device description (Wellezo.Core.Util.DeviceInfo): the operating
// system the game runs on and the device's form factor.
using System.Runtime.InteropServices;

namespace Wellezo.Core.Util
{
	public enum DevicePlatform
	{
		Windows,
		Linux,
		OSX,
		Other
	}

	public enum DeviceFormFactor
	{
		Desktop
	}

	public static class DeviceInfo
	{
		public static DevicePlatform Platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return DevicePlatform.Windows;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return DevicePlatform.Linux;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return DevicePlatform.OSX;
				return DevicePlatform.Other;
			}
		}

		// The game runs in a desktop host here, not on a phone or tablet.
		public static DeviceFormFactor FormFactor
		{
			get { return DeviceFormFactor.Desktop; }
		}
	}
}
