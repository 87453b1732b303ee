/*
 * One visitor position on the gameboard, which registers itself with VisitorSpawnController in
 * Awake and holds one visitor view at a time. CreateVisitor either instantiates the slot's prefab
 * directly under the node or, when an attach-and-animate component is assigned, hands the prefab
 * to it and finishes setup in its attach callback. On both paths the node is marked occupied and a
 * user blob save is requested at once.
 */
using UnityEngine;

public class VisitorSpawnNode : MonoBehaviour 
{
	public enum NodeType
	{
		INITIAL,
		FINAL
	};
	
	public enum SpawnType
	{
		ATTACH_ANIMATE,
		SPAWN
	};

	[SerializeField] private NodeType _nodeType;
	[SerializeField] private int _nodeId;
	[SerializeField] private AttachAndAnimate _attachAnimate;
	/// <summary>
	/// Set as soon as CreateVisitor starts placement, even before an animated attach completes.
	/// </summary>
	private bool _isOccupied;
	private int _attachRequestId;
	public VisitorGameboardViewModel _visitor;

	public VisitorGameboardViewModel Visitor
	{
		get
		{
			return _visitor;
		}
	}

    public bool IsOccupied
	{
		get
		{
			return _isOccupied;
		}
	}

	public int NodeId
	{
		get
		{
			return _nodeId;
		}
	}

	public NodeType GetNodeType()
	{
		return _nodeType;
	}

	public void CreateVisitor(VisitorSlotModel model)
	{
		// Only an ACTIVE model, one holding a claimed order, is placed; others are logged and
		// skipped.
		if (model.State != VisitorSlotModel.VisitorSlotState.ACTIVE)
		{
			CruiseShipManager.Error("visitor model is not active. not spawning visitor on gameboard.");
			return;
		}
		GameObject visitorObj = null;
		if (_attachAnimate == null)
		{
			if (model.VisitorPrefab == null)
			{
				return;
			}

			visitorObj = SVEntitiesManager.CreateEntity(model.VisitorPrefab);
			visitorObj.transform.parent = gameObject.transform;
			visitorObj.transform.localPosition = Vector3.zero;
			visitorObj.transform.localRotation = Quaternion.identity;
			model.SetNode(this);
			VisitorGameboardViewModel visitorModel = visitorObj.GetComponent<VisitorGameboardViewModel>();
			if (visitorModel != null)
			{
				_visitor = visitorModel;
				_visitor.Initialize(null, this, model);
			}
		}
		else
		{
			if (model.VisitorPrefab == null)
			{
				return;
			}

			// A handler is added on every call; only the one from the latest call acts.
			int requestId = ++_attachRequestId;
			_attachAnimate.OnAttach += (GameObject obj) =>
			{
				if (requestId != _attachRequestId)
				{
					return;
				}
				// On this path SetNode runs only here, so the model has no node until the attach
				// fires.
				model.SetNode(this);
				VisitorGameboardViewModel visitorModel = obj.GetComponent<VisitorGameboardViewModel>();
				if (visitorModel != null)
				{
					_visitor = visitorModel;
					_visitor.Initialize(null, this, model);
				}
			};
			_attachAnimate.Setup(model.VisitorPrefab, string.Empty);
			_attachAnimate.gameObject.SetActive(true);
		}
		_isOccupied = true;

		SVGameManager.RequestSaveUserBlob();
	}

	public void RemoveVisitor()
	{
		// Occupancy is cleared only when there is a visitor view to destroy.
		if (_visitor != null && _visitor.gameObject != null)
		{
			Destroy(_visitor.gameObject);
			_visitor = null;
			_isOccupied = false;
		}
	}

	private void Awake()
	{
		VisitorSpawnController.Instance.RegisterSpawnNode(this);
	}
}
