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
		[Fact]
		public void GridLaysOutItsShownChildrenInLinesOfMaxPerLine()
		{
			GameObject go = new GameObject("Grid");
			UIGrid grid = go.AddComponent<UIGrid>();
			grid.maxPerLine = 2;
			grid.cellWidth = 100f;
			grid.cellHeight = 50f;
			grid.hideInactive = true;
			Transform[] cells = new Transform[4];
			for (int i = 0; i < cells.Length; i++)
			{
				cells[i] = new GameObject("Cell" + i).transform;
				cells[i].parent = go.transform;
			}
			cells[1].gameObject.SetActive(false);

			grid.Reposition();
			Assert.Equal(new Vector3(0f, 0f, 0f), cells[0].localPosition);
			Assert.Equal(new Vector3(100f, 0f, 0f), cells[2].localPosition);
			Assert.Equal(new Vector3(0f, -50f, 0f), cells[3].localPosition);
			Assert.Equal(2, grid.GetIndex(cells[3]));
			Object.DestroyImmediate(go);
		}
	}
}
