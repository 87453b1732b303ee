using System.IO;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// Heroes met as they arrive on the farm: a hero that overrides one the player has is shown next to it;
	// after a restart the player's heroes are back on the farm with no introduction.
	public class HeroTests
	{
		[Fact]
		public void AHeroThatOverridesTheGardenerIsShownNextToHimOnceNotAfterARestart()
		{
			string folder = Path.Combine(Path.GetTempPath(), "HeroTests-" + System.Guid.NewGuid().ToString("N"));
			GameWorld.Run(Override, folder);
			GameWorld.Run(Restored, folder);
		}

		static void Override()
		{
			GameWorld.Start();

			// The test gives the heroes as a reward pays them (into the currency inventory); the hero
			// house brings each onto the farm. The gardener replaces no one: no dialog.
			Currency.Add("hero_gardener", 1, "test");
			GameWorld.Frames(3);
			Assert.NotNull(HeroManager.Instance.GetHero("hero_gardener"));
			Assert.Null(Shown<HeroOverrideDialog>());
			Assert.Null(Shown<HeroHouseIntroDialog>());

			// The head gardener overrides him: the two are shown side by side, and the dialog closes.
			Currency.Add("hero_head_gardener", 1, "test");
			GameWorld.Frames(3);
			HeroOverrideDialog dialog = Shown<HeroOverrideDialog>();
			Assert.NotNull(dialog);
			Assert.Equal(SVProtoDatabase.GetDataByTypeAndId<ProtoHero>("hero_gardener").GetItemName(), dialog.oldHeroCell.ItemNameLabels[0].text);
			Assert.Equal(SVProtoDatabase.GetDataByTypeAndId<ProtoHero>("hero_head_gardener").GetItemName(), dialog.newHeroCell.ItemNameLabels[0].text);
			// Each cell shows its hero's icon.
			Assert.Equal("icon_hero_gardener", dialog.oldHeroCell.ItemIconSprites[0].spriteName);
			Assert.Equal("icon_hero_head_gardener", dialog.newHeroCell.ItemIconSprites[0].spriteName);
			Press(dialog, "btn-close");
			GameWorld.Frames(30);
			Assert.Null(Shown<HeroOverrideDialog>());
			Assert.True(SVGameManager.Instance.InterruptAndSaveUserBlob());
		}

		static void Restored()
		{
			GameWorld.Start();
			GameWorld.Frames(30);
			Assert.NotNull(HeroManager.Instance.GetHero("hero_gardener"));
			Assert.NotNull(HeroManager.Instance.GetHero("hero_head_gardener"));
			Assert.Empty(SVUIManager.Instance.GetOpenDialogsAsList());
		}
	}
}
