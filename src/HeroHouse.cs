using UnityEngine;

/// <summary>
/// The house that the farm's heroes live in (an entity of a ProtoHeroHouse record). A tap opens the
/// house's dialog with the heroes it can hold. When the houses are told to update, the house brings
/// onto the farm the heroes of its own that the player owns and that are not there yet, as it does
/// when the player gets one of its heroes (who is introduced); the owned heroes come back without an
/// introduction when it is placed and once the saved game has loaded.
/// The camera frames it from CameraOffset (x and y, in world units from the house) at CameraDistance.
/// </summary>
public class HeroHouse : SVTouchBehavior
{
	public Vector2 CameraOffset;
	public float CameraDistance;

	public ProtoHeroHouse ProtoData
	{
		get
		{
			SVDataScript dataScript = GetComponent<SVDataScript>();
			return dataScript != null ? dataScript.Data as ProtoHeroHouse : null;
		}
	}

	private void Awake()
	{
		SVEngineNotifications.NeedToUpdateHeroHouses += UpdateHeroes;
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		SVEngineNotifications.GameDidLoad += PlaceHeroes;
	}

	/// <summary>A hero of the house that the player gets (a reward) comes to live there.</summary>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud)
	{
		ProtoHero hero = delta > 0 ? SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(itemName) : null;
		if (hero != null && ProtoData != null && hero.heroHouse == ProtoData.id)
		{
			UpdateHeroes();
		}
	}

	private void Start()
	{
		PlaceHeroes();
	}

	private void PlaceHeroes()
	{
		UpdateHeroes(false);
	}

	private void OnDestroy()
	{
		SVEngineNotifications.NeedToUpdateHeroHouses -= UpdateHeroes;
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		SVEngineNotifications.GameDidLoad -= PlaceHeroes;
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (SVGameManager.VisitMode || !(gesture is SVTapEvent) || ProtoData == null)
		{
			return false;
		}
		HeroHouseDialog dialog = SVUIManager.Instance.OpenCustomDialog<HeroHouseDialog>();
		if (dialog != null)
		{
			dialog.Setup(ProtoData);
		}
		return true;
	}

	public void UpdateHeroes()
	{
		UpdateHeroes(true);
	}

	private void UpdateHeroes(bool introduce)
	{
		ProtoHeroHouse house = ProtoData;
		if (house == null || HeroManager.Instance == null || InventoryHelper.Currency == null)
		{
			return;
		}
		foreach (ProtoHero hero in SVProtoDatabase.GetDataByType<ProtoHero>(true).Values)
		{
			if (hero.heroHouse == house.id && InventoryHelper.Currency.GetCount(hero.id) > 0 && HeroManager.Instance.GetHero(hero.id) == null)
			{
				HeroManager.Instance.SpawnAndIntroduceLocalHero(hero.id, -1L, introduce);
			}
		}
	}
}
