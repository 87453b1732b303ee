using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameUiTests
	{
		// A label under a view model shows its property once the view model is initialized, and again
		// when the view model reports a change, as long as the bind requirement lets it.
		[Fact]
		public void LabelBinderShowsTheViewModelPropertyWhenItChanges()
		{
			GameObject cache = new GameObject("ViewModelCacheManager");
			cache.AddComponent<ViewModelCacheManager>();
			GameObject view = new GameObject("View");
			TestViewModel model = view.AddComponent<TestViewModel>();
			model.testString = "hay";
			GameObject child = new GameObject("Label");
			child.transform.parent = view.transform;
			UILabel label = child.AddComponent<UILabel>();
			UILabelBinder binder = child.AddComponent<UILabelBinder>();
			binder.bindEvents = BindEvents.Start;
			binder.format = "{0}!";
			binder.bindProperties = new[] { new BindPropertyIndexPair { property = "getTestString" } };
			// Binds while the property is not "corn".
			binder.bindRequirements = new BindRequirements
			{
				checkRequirements = true, negateLogic = true, requirementProperty = "getTestString", requiredValue = "corn"
			};
			try
			{
				HostLoop.RunFrame();
				Assert.Same(model, binder.hostViewModel);
				Assert.True(model.IsInitialized);
				Assert.Equal("hay!", label.text);

				model.testString = "wheat";
				Assert.Equal("hay!", label.text);
				model.NotifyPropertyChanged("getTestString");
				Assert.Equal("wheat!", label.text);

				model.testString = "corn";
				model.NotifyPropertyChanged("getTestString");
				Assert.Equal("wheat!", label.text);
			}
			finally
			{
				Object.DestroyImmediate(view);
				Object.DestroyImmediate(cache);
				ViewModelCacheManager.Instance = null;
			}
		}
	}
}
