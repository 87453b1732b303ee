// Stands in for the maker's SDK coroutine host (Wellezo.Core.CustomCoroutines.Coroutines): the
// component the SDK runs its coroutines on.
namespace Wellezo.Core.CustomCoroutines
{
	public class Coroutines : UnityEngine.MonoBehaviour
	{
	}
}
