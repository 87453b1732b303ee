using System;

/// <summary>
/// The HUD part of art schedules: raises the events that HUD listens to, to show or remove a
/// scheduled HUD prefab.
/// </summary>
public static class ArtScheduleHud
{
	public delegate void ActivateHandler(string prefabName, UIAnchor.Side anchor, string anchorName, params object[] parameters);

	public static event ActivateHandler OnActivateHudArtSchedule;
	public static event Action<string> OnDeactivateHudArtSchedule;

	public static void Activate(ProtoArtScheduleHud art)
	{
		if (OnActivateHudArtSchedule != null)
		{
			UIAnchor.Side side = string.IsNullOrEmpty(art.anchor)
				? default(UIAnchor.Side)
				: (UIAnchor.Side)Enum.Parse(typeof(UIAnchor.Side), art.anchor, true);
			OnActivateHudArtSchedule(art.prefab, side, art.anchorName, art.param1);
		}
	}

	public static void Deactivate(ProtoArtScheduleHud art)
	{
		if (OnDeactivateHudArtSchedule != null)
		{
			OnDeactivateHudArtSchedule(art.prefab);
		}
	}
}
