/*
 * Swaps a child mesh to match the current state of a crop stage. BindCropStage stores the stage,
 * subscribes to its PropertyChanged and builds the mesh at once. After that, only changes named
 * "CurrentState" rebuild it.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using System.Collections.Generic;

[Serializable]
public class CropStatePair
{
	public GenericCropState state;
	public GameObject statePrefab = null;
}

public class CropStateSwitchBinder : MonoBehaviour
{
	List<GameObject> _stateMeshes = new List<GameObject>();
	public CropStatePair[] cropStates;
	private GenericCropStage cropStage = null;

	public int WorkingStages
	{
		get { return 3; }
	}

	public void BindCropStage(GenericCropStage _millStage)
	{
		cropStage = _millStage;
		cropStage.PropertyChanged += HandlePropertyChanged;

		UpdateState();
	}

	public void UnBindCropStage(GenericCropStage _millStage)
	{
		cropStage.PropertyChanged -= HandlePropertyChanged;
	}

	void UpdateState()
	{
		// Unity's overloaded == reports a destroyed component as null, so a callback that arrives
		// after destruction does nothing.
		if (this == null || gameObject == null)
		{
			return;
		}

		GenericCropState state = cropStage.CurrentState;
		foreach (CropStatePair pair in cropStates)
		{
			// Each matching pair destroys the meshes spawned before and instantiates its own
			// prefab, so when several pairs share a state the last one wins.
			if (pair.statePrefab != null && pair.state == state)
			{
				while (_stateMeshes.Count > 0)
				{	
					GameObject go = _stateMeshes[0];
					_stateMeshes.RemoveAt(0);
					GameObject.Destroy(go);
				}

				GameObject newMesh = GameObject.Instantiate(pair.statePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				// The instance stays inactive while it is parented, placed at the local origin and
				// given the layer of this object's parent. Only then is it enabled.
				newMesh.SetActive(false);
				newMesh.transform.parent = gameObject.transform;
				newMesh.transform.localPosition = Vector3.zero;
				newMesh.transform.localRotation = Quaternion.identity;
				newMesh.layer = gameObject.transform.parent.gameObject.layer;
				
				newMesh.SetActive(true);
				_stateMeshes.Add(newMesh);
			}
		}
	}

	void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e == null || e.PropertyName != "CurrentState")
		{
			return;
		}

		UpdateState();
	}
}
