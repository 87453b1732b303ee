using ProtoBuf;

[ProtoContract, ProtoDerivedFromData(786, typeof(ProtoBoostModifier))]
public class BoostModSpawnHero : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]
	public string heroId;

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public BoostModSpawnHero()
	{
		this.type = BoostModifierType.SpawnHero;
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void ActivateModifier(Boost parentBoost = null)
	{
		//If we know the hero, turn it on, if not spawn a new one.
		HeroBehavior hero = HeroManager.Instance.GetHero(heroId);

		if (hero == null)
		{
			// A new hero is given the boost's end time, so it lasts as long as the boost.
			// parentBoost must be given here.
			HeroManager.Instance.SpawnAndIntroduceLocalHero(heroId, parentBoost.endTime);
		}
		else
		{
			hero.ExpirationTime = parentBoost.endTime;
		}
	}

	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	public override void DeactivateModifier(Boost parentBoost = null)
	{
		HeroBehavior hero = HeroManager.Instance.GetHero(heroId);

		if (hero != null)
		{
			// 0 clears the expiration; the hero itself is not removed here.
			hero.ExpirationTime = 0; //clear the expiration for this hero. next time it updates may not accept it.
		}
	}
}
