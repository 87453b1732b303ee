using UnityEngine;

/// <summary>A button that shows one of its icons: the one at the active index; an index out of range hides them all.</summary>
public class SVToggleButtonIcon : MonoBehaviour
{
	public GameObject[] Icons = new GameObject[0];

	public int ActiveIconIndex { get; private set; }

	public void SetActiveIconIndex(int index)
	{
		ActiveIconIndex = index;
		for (int i = 0; i < Icons.Length; i++)
		{
			if (Icons[i] != null)
			{
				Icons[i].SetActive(i == index);
			}
		}
	}
}
