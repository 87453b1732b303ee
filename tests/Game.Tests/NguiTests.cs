using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NguiTests
	{
		[Fact]
		public void ClickingAButtonRunsItsRegisteredDelegateUntilTheButtonIsSwitchedOff()
		{
			GameObject go = new GameObject("Button");
			go.AddComponent<BoxCollider>();
			UIButton button = go.AddComponent<UIButton>();
			GameObject clicked = null;
			UIEventListener.Get(go).onClick += g => clicked = g;

			Assert.True(UICamera.Click(go));
			Assert.Same(go, clicked);

			clicked = null;
			button.isEnabled = false;
			Assert.False(UICamera.Click(go));
			Assert.Null(clicked);
		}
	}
}
