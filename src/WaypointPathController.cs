/*
 * Moves a target object through an ordered set of waypoints, either segment by segment in straight
 * lines at a fixed speed or along Hermite curves timed over the whole path with an optional eased
 * start and stop. Initialize, run from Awake or Start, builds the curves and segment lengths and
 * derives speed from duration or duration from speed. StartObjectPathing snaps the target to the
 * first waypoint and starts the StartPathing coroutine, which moves it, crossfades moving,
 * stopping and done animations on its AnimationPlayer, toggles configured objects and finally runs
 * the stored callback. Static events report passed waypoints and the delivery flag.
 */
using System;
using UnityEngine;
using System.Collections;

public class WaypointPathController : MonoBehaviour
{
	public static event WaypointPassedDelegate WaypointPassed;
	public delegate void DeliveryCompleteDelegate(GameObject target, bool isDelivered);
	public static event DeliveryCompleteDelegate DeliveryComplete;

	public delegate void WaypointPassedDelegate(GameObject waypoint, int index, GameObject target);

	private void RaiseWaypointPassed(int index)
	{
		// Index 0 is never reported, and indices outside the waypoint array are dropped; listeners
		// receive the pathed object as target.
		if (WaypointPassed != null && index > 0 && index < _waypoints.Length)
		{
			WaypointPassed(_waypoints[index], index, _gameobject);
		}
	}

	private void RaiseDeliveryComplete(bool isComplete)
	{
		if (DeliveryComplete != null)
		{
			DeliveryComplete(_gameobject, isComplete);
		}
	}	
	
	public bool initializeOnStart;
	
	public GameObject[] _waypoints;              // The waypoints should be set in order from first to last.
	public bool _matchFinalNode;                 // Whether or not to match to the final rotation of the last node on completion.
	public bool _waitForFinalAnimation = true;  // Use this to allow differentiation between ending between animations( false ) and playing the ending animation when hte object reaches the last node.
	public bool _waitForDone;                   // Whether or not to wait until the 'done' animation is complete before executing the callback.
	public bool _useHermiteCurve;               // Do you want a smooth path or one that moves from node to node via lerp?
	public bool _normalizeSpeed;                // Set move speed to be constant in hermite curves.
	public bool _playInReverse;
	public int _independentlyRotateLastN;

	const float DEFAULT_SPEED = 200f;
	public float _worldUnitsPerSecond = DEFAULT_SPEED;	// How fast objects travel in the world.
	public bool _matchDecelForStopping = true; // Whether or not to match time of deceleration to time to play animations.


	
	// Valocity changes
	public float _accelerationTime;                 // The time to change from 0 to full speed
	public float _decelerationTime;                 // The time to change from full speed to 0
		
	public bool rotateX = true;
	public bool rotateY = true;
	public bool rotateZ = true;
	
	public bool _isDeliveryTargetReached;

	/// <summary>
	/// When set, curves and distances are rebuilt on every StartObjectPathing, after any override
	/// has been applied.
	/// </summary>
	public bool _doNotCache;

	public static bool disableGizmos = false; 
	
	private GameObject _gameobject;              // The object being pathed.
	private HermiteCurve[] _curves;				 // Curves between waypoints
	private float _totalDistance;                // Calculated distance of the total path.
	/// <summary>
	/// One entry per segment, indexed like _curves when curves are used, so in reverse it runs from
	/// the last segment to the first.
	/// </summary>
	private float[] _distances;                  // Calculated distance of the paths between nodes.
	
	private AnimationPlayer _characterAnimation; // The animation to play while moving, crossfaded to the stop animation, if present.
	
	public bool _setSpeedFromDistance;           // Use to make objects go faster/slower based on the total path distance.
	public float _secondsToCompletePath;         // Alternative to speed, if this value is set the speed is calculated based on the total distance and this value.
	
	public AnimationClip MovingAnimation;
	public AnimationClip StoppingAnimation;
	public AnimationClip DoneAnimation;
	public float _secondsToPlayStopping;
	
	public GameObject[] _objectsToEnableOnStart;
	public GameObject[] _objectsToDisableOnStart;

	public GameObject[] _objectsToEnableOnEnd;
	public GameObject[] _objectsToDisableOnEnd;

	public EnableObjectAtWaypoint[] _objectsToEnableAtWaypoint;
	
	[Serializable]
	public class EnableObjectAtWaypoint
	{
		public GameObject _targetWaypoint;
		public GameObject _targetObject;
	}

	private Action _callback;                    // Called when pathing is complete.

	private string _goAnimName;
	private string _stopAnimName;
	private string _idleAnimName;
	
	private bool _isInitialized;
	
	[System.NonSerialized]	[HideInInspector]	public bool isPathing;

	float _accelerationDistance;
	float _decelerationStartTime;
	float _decelerationDistance;
	float _fullSpeedModifier;

	void Awake()
	{
		// Initialization happens in Awake unless initializeOnStart defers it to Start;
		// StartObjectPathing also calls Initialize, so a start before that still gets built data.
		if (!initializeOnStart)
		{
			Initialize();
		}
	}

	void Start()
	{
		if (initializeOnStart)
		{
			Initialize();
		}
	}
	
	private void Initialize()
	{
		if (_isInitialized)
		{
			return;
		}
		
		CalculateCurves();	
		ResetDerivedVariables();
		
		if (MovingAnimation != null)
		{
			_goAnimName = MovingAnimation.name;
		}
		
		if (StoppingAnimation != null)
		{
			_stopAnimName = StoppingAnimation.name;
		}
		
		if (DoneAnimation != null)
		{
			_idleAnimName = DoneAnimation.name;
		}

		_isInitialized = true;
	}
	
	public void SetAnimationNames(string go, string stop, string idle)
	{
		// Null keeps the current name; an empty string is stored and, since every check before
		// playing uses IsNullOrEmpty, turns that animation off.
		if (go != null)
		{
			_goAnimName = go;
		}
		
		if (stop != null)
		{
			_stopAnimName = stop;
		}
		
		if (idle != null)
		{
			_idleAnimName = idle;
		}
	}
	
	private void CalculateCurves()
	{
		if (_useHermiteCurve)
		{
			// One curve per adjacent pair of waypoints, so N waypoints give N-1 curves and the
			// array needs at least one waypoint.
			_curves = new HermiteCurve[_waypoints.Length - 1];
			
			int directionIndex = _curves.Length - 1;
			for (int curveIndex = 0; curveIndex < _waypoints.Length - 1; curveIndex++)
			{
				HermiteCurve curve = new HermiteCurve(_waypoints[curveIndex].transform, _waypoints[curveIndex + 1].transform);
				curve.IsNormalized = _normalizeSpeed;

				// In reverse the curves are stored back to front: with 4 waypoints the curve from
				// waypoint 0 to 1 lands at index 2, and the one from 2 to 3 at index 0.
				if (_playInReverse)
				{
					_curves[directionIndex - curveIndex] = curve;
				}
				else
				{
					_curves[curveIndex] = curve;					
				}
			}
		}

		_totalDistance = 0f;

		_distances = new float[_waypoints.Length - 1];
		for (int distanceIndex = 0; distanceIndex < _waypoints.Length - 1; distanceIndex++)
		{
			// Curve paths use each curve's approximate arc length; straight paths use the distance
			// between consecutive waypoints in waypoint order.
			if (_useHermiteCurve)
			{
				_distances[distanceIndex] = _curves[distanceIndex].ApproximateArcLength;
			}
			else
			{
				_distances[distanceIndex] = Vector3.Distance(_waypoints[distanceIndex].transform.position, _waypoints[distanceIndex + 1].transform.position);
			}

			_totalDistance += _distances[distanceIndex];
		}
	}
	
	public void ResetDerivedVariables()
	{
		// With _setSpeedFromDistance the duration drives speed (600 units over 3 s gives 200 per
		// second); otherwise a positive speed drives duration (600 units at 200 gives 3 s).
		if (_setSpeedFromDistance && _secondsToCompletePath > 0f)
		{
			_worldUnitsPerSecond = _totalDistance / _secondsToCompletePath;
		}
		else if (!_setSpeedFromDistance && _worldUnitsPerSecond > 0f)
		{
			_secondsToCompletePath = _totalDistance / _worldUnitsPerSecond;
		}

		// A non-positive speed falls back to DEFAULT_SPEED and a still non-positive duration is
		// recomputed from it, so a zero-length path gets a duration of 0 unless a positive
		// duration set the speed.
		if (_worldUnitsPerSecond <= 0f)
		{
			_worldUnitsPerSecond = DEFAULT_SPEED;
		}
		
		if (_secondsToCompletePath <= 0f)
		{
			_secondsToCompletePath = _totalDistance / _worldUnitsPerSecond;
		}

		// On curve paths the stop animation then starts just as deceleration begins.
		if (_matchDecelForStopping)
		{
			_secondsToPlayStopping = _decelerationTime;
		}
	}
	
	private void TryOverrideWithObject( GameObject go )
	{
		foreach (Transform child in go.transform)
		{
			WaypointOverrideController overrideController = child.GetComponent<WaypointOverrideController>();
			if (overrideController != null)
			{
				overrideController.ApplyOverride(this);
				break;
			}
		}
	}
	
	public void StartObjectPathing(GameObject go, Action callback = null)
	{
		Initialize();

		if (go != null)
		{
			TryOverrideWithObject( go );
			// Straight paths never fill _curves, so they are recalculated on every start; curve
			// paths reuse the cached data unless _doNotCache is set.
			if (_doNotCache || _curves == null)
			{
				CalculateCurves();
				ResetDerivedVariables();
			}

			_gameobject = go;
			
			_callback = callback;
	
			if (_gameobject != null)
			{
				_characterAnimation = _gameobject.GetComponent<AnimationPlayer>();
				_gameobject.transform.position = _waypoints[0].transform.position;						
				_gameobject.transform.rotation = _waypoints[0].transform.rotation;						
			}
			
			RaiseDeliveryComplete(_isDeliveryTargetReached);
	
			StartCoroutine(StartPathing());	
		}
	}
	
	public void StopObjectPathing()
	{
		// Stops every coroutine on this component, including animation waits; the stored callback
		// is not run, so WaypointPathControllerTrigger advances itself after calling this.
		StopAllCoroutines();
		isPathing = false;
		RaiseWaypointPassed(_waypoints.Length - 1);
		
		if (_gameobject != null)
		{
			_gameobject.transform.position = _waypoints[_waypoints.Length - 1].transform.position;						
			_gameobject.transform.rotation = _waypoints[_waypoints.Length - 1].transform.rotation;						
		}

		if (!string.IsNullOrEmpty(_idleAnimName) && _characterAnimation != null)
		{
			_characterAnimation.CrossFade(_idleAnimName);
		}
		
		UpdateObjectsOnEnd();
	}

	private IEnumerator StartPathing()
	{		
		if (_gameobject == null)
		{
			yield break;
		}
		
		isPathing = true;

		if (!string.IsNullOrEmpty(_goAnimName) && _characterAnimation != null)
		{
			_characterAnimation.CrossFade(_goAnimName);
		}

		UpdateObjectsOnStart();
		
		if (_totalDistance < float.Epsilon && _secondsToCompletePath > float.Epsilon)
		{		
			yield return new WaitForSeconds(_secondsToCompletePath);
		}
		else if (_useHermiteCurve)
		{
			yield return StartCoroutine(SmoothGameObjectThroughPoints());
		}
		else
		{
			// Straight paths run one coroutine per segment, from waypoint index 1 to the last,
			// each finishing before the next starts.
			for (int pointIndex = 1; pointIndex < _waypoints.Length; pointIndex++)
			{
				yield return StartCoroutine(MoveGameObjectToPoint(pointIndex));
			}
		}

		if (_gameobject != null)
		{
			if (_matchFinalNode)
			{
				GameObject endWaypoint = _waypoints[_playInReverse ? 0 : _waypoints.Length - 1];
				_gameobject.transform.position = endWaypoint.transform.position;
				_gameobject.transform.rotation = endWaypoint.transform.rotation;
			}
			else
			{
				// Without _matchFinalNode the final rotation is a fixed world rotation, not one
				// taken from the path.
				_gameobject.transform.rotation = Quaternion.Euler(0, 220, 0);						
			}
		}
		
		if (_gameobject == null)
		{
			yield break;
		}
		
		if (_waitForFinalAnimation && _secondsToPlayStopping > 0f && !string.IsNullOrEmpty(_stopAnimName) && _characterAnimation != null)
		{
			yield return StartCoroutine(WaitForAnimation(_characterAnimation));
		}
		
		if (_gameobject == null)
		{
			yield break;
		}
		
		if (!string.IsNullOrEmpty(_idleAnimName) && _characterAnimation != null)
		{
			_characterAnimation.CrossFade(_idleAnimName, true, 0);
		}

		if (_waitForDone)
		{
			yield return StartCoroutine(WaitForAnimation(_characterAnimation));
		}
			
		UpdateObjectsOnEnd();
		
		isPathing = false;
		
		if (_callback != null)
		{		
			// Cleared before the call so one StartObjectPathing runs its callback at most once,
			// and a path that the callback starts keeps its own callback.
			Action callback = _callback;
			_callback = null;
			callback();
		}
	}

	private IEnumerator SmoothGameObjectThroughPoints()
	{		
		CalculateAdjustmentConstants();
		
		float elapsed = 0f;
		float adjustedElapsed = 0f;
		// stop starts true when there is no stopping time or name, which keeps the stop crossfade
		// below from ever firing.
		bool stop = _secondsToPlayStopping == 0f || string.IsNullOrEmpty(_stopAnimName);
		
		Vector3 rotationMask = new Vector3(rotateY ? 1 : 0, rotateX ? 1 : 0, (rotateX || rotateY) ? 1 : 0);
		Transform transform = _gameobject.transform;
		
		float totalSegmentTime = 0f;
		
		for (int curveIndex = 0; curveIndex < _curves.Length; curveIndex++)
		{
			// With 4 waypoints this reports 1 and 2 here (0 is dropped) and 3 after the loop;
			// trigger checks use the waypoint at the same index, which follows waypoint order even
			// in reverse.
			RaiseWaypointPassed(curveIndex);
			RaiseCheckForWaypointTriggers(curveIndex);

			// Marks the path's last _independentlyRotateLastN segments, which come first when it
			// plays in reverse, for plain slerp-style rotation between node rotations.
			bool shouldStartIndependentRotation = _playInReverse ? curveIndex < _independentlyRotateLastN : curveIndex >= (_curves.Length - _independentlyRotateLastN);

			int indexToUse = curveIndex;
			
			// Each segment gets a share of the duration proportional to its length: segments of
			// 100 and 300 over 4 s take 1 s and 3 s.
			float timeForSegment = _distances[indexToUse] / _totalDistance * _secondsToCompletePath;

			HermiteCurve curve = _curves[indexToUse];
			// A missing curve is logged and skipped; its time share is not added to
			// totalSegmentTime, so the next segment starts at the same path time.
			if (curve == null)
			{
				string hierarchyString = UIHelper.GetHierarchyString(this.gameObject.transform);
				SVDebugLog.SplunkLog("WaypointPathController.SmoothGameObjectThroughPoints found null curve",hierarchyString );
				continue;
			}
			
			float zrot1 = curve.R0.eulerAngles.z;
			float zrot2 = curve.R1.eulerAngles.z;

			// adjustedElapsed carries over between segments, so time past one segment's end moves
			// the target partway into the next.
			while ((adjustedElapsed - totalSegmentTime) < timeForSegment)
			{
				elapsed += Time.deltaTime;
				adjustedElapsed = AdjustElapsedTimeForAcceleration(elapsed);
								
				float t = (adjustedElapsed - totalSegmentTime) / timeForSegment;
				
				if (t > 1f)
				{
					break;
				}

				if (_playInReverse)
				{
					t = 1f - t;
				}
				
				curve.LerpTransform(t, transform, rotationMask, !shouldStartIndependentRotation);
								
				if (shouldStartIndependentRotation)
				{
					transform.rotation = Quaternion.Lerp(curve.R0, curve.R1, t);
				}
				else if (rotateZ && zrot1 != zrot2)
				{
					Vector3 rot = transform.rotation.eulerAngles;
					transform.rotation = Quaternion.Euler(rot.x, rot.y, Mathf.LerpAngle(zrot1, zrot2, t));
				}

				// Fires once, in real time: a 3 s path with 0.5 s of stopping crossfades to the
				// stop animation just after 2.5 s.
				if (!stop && _characterAnimation != null && elapsed > _secondsToCompletePath - _secondsToPlayStopping)
				{
					stop = true;
					_characterAnimation.CrossFade(_stopAnimName, true);
				}
				
				yield return null;
			}
				
			totalSegmentTime += timeForSegment;
		}
		
		RaiseWaypointPassed(_waypoints.Length - 1);
	}

	private void CalculateAdjustmentConstants()
	{
		// Ramps average half speed, so each covers half its time in full-speed terms and the
		// middle runs faster to make up for it. With 5 s total and 1 s ramps: ramp distances 0.5,
		// deceleration starts at 4, full-speed time 3, modifier (3 + 0.5 + 0.5) / 3 = 4/3.
		_accelerationDistance = _accelerationTime * 0.5f;
		_decelerationStartTime = _secondsToCompletePath - _decelerationTime;
		_decelerationDistance = _decelerationTime * 0.5f;
		float fullSpeedTime = _decelerationStartTime - _accelerationTime;
		float distanceAtFullSpeed = fullSpeedTime + _decelerationDistance + _accelerationDistance;
		_fullSpeedModifier = distanceAtFullSpeed / fullSpeedTime;
	}

	private float AdjustElapsedTimeForAcceleration(float elapsed)
	{
		float adjustedElapsed = elapsed;
				
		// Maps real time to path time with a quadratic ease-in and ease-out joined by a straight
		// middle: with 5 s total and 1 s ramps, real 1 gives 0.5, real 4 gives 4.5 from both
		// sides, and times just below 5 approach 5. From 5 s on the middle line applies again;
		// with no ramps time passes through unchanged.
		if (_accelerationTime > 0f || _decelerationTime > 0f)
		{
			if (_accelerationTime > 0f && elapsed < _accelerationTime)
			{
				float normAccelT = elapsed / _accelerationTime;
				normAccelT *= normAccelT;
				adjustedElapsed =  normAccelT * _accelerationDistance;
			}
			else if ((_decelerationTime > 0f && elapsed > _decelerationStartTime) && elapsed < _secondsToCompletePath)
			{
				float normDecelT = (elapsed - _decelerationStartTime) / _decelerationTime;
				normDecelT--;
				normDecelT *= normDecelT;
				normDecelT = 1f-normDecelT;
				adjustedElapsed = _secondsToCompletePath - _decelerationDistance + normDecelT * _decelerationDistance;
			}
			else
			{
				float timeInFullSpeed = elapsed - _accelerationTime;
				adjustedElapsed = _accelerationDistance + timeInFullSpeed * _fullSpeedModifier;
			}
		}
		
		return adjustedElapsed;
	}	
	
	private IEnumerator MoveGameObjectToPoint(int index)
	{
		float elapsed = 0f;
		
		bool stop = false;
		
		Vector3 start = _waypoints[index - 1].transform.position;
		Vector3 runToPoint = _waypoints[index].transform.position;
				
		Transform transform = _gameobject.transform;
				
		// Segment duration comes from length and speed: 400 units at 200 per second take 2 s.
		// Straight paths ignore the acceleration settings.
		float totalTime = _distances[index - 1] / _worldUnitsPerSecond;
		// A zero-length segment returns at once, crossfading to the stop animation when the
		// stopping time exceeds that near-zero duration.
		if (totalTime < float.Epsilon)
		{
			if (!string.IsNullOrEmpty(_stopAnimName) && _characterAnimation != null && elapsed > totalTime - _secondsToPlayStopping)
			{
				stop = true;
				_characterAnimation.CrossFade(_stopAnimName, true);
			}
			
			yield break;	
		}
		
		Vector3 direction = (runToPoint - transform.position).normalized;
		Quaternion lookRotation = Quaternion.LookRotation(direction);					
		transform.rotation = lookRotation; 
		
		do
		{			
			float t = elapsed / totalTime;		
			Vector3 position =  start;
						
			if (Vector3.Distance(start, runToPoint) != 0)
			{			
				position = Vector3.Lerp(start, runToPoint, t);
			}
						
			transform.position = position;
			
			elapsed += Time.deltaTime;

			// stop is local, so on straight paths this check can crossfade the stop animation near
			// the end of each segment.
			if (!stop && !string.IsNullOrEmpty(_stopAnimName) && _characterAnimation != null && elapsed > totalTime - _secondsToPlayStopping)
			{
				stop = true;
				_characterAnimation.CrossFade(_stopAnimName, true);
			}

			yield return null;
		} while (elapsed < totalTime);

	}
	
	private IEnumerator WaitForAnimation(AnimationPlayer animation)
	{
		do
		{
			yield return null;
		} while (_characterAnimation != null && _characterAnimation.IsWaitingForFinish());
	}
	
	private void UpdateObjectsOnStart()
	{
		foreach (GameObject go in _objectsToEnableOnStart)
		{
			if (null != go)
			{
				go.SetActive(true);
			}
		}
		
		foreach (GameObject go in _objectsToDisableOnStart)
		{
			if (null != go)
			{
				go.SetActive(false);
			}
		}
	}

	private void UpdateObjectsOnEnd()
	{
		foreach (GameObject go in _objectsToEnableOnEnd)
		{
			if (null != go)
			{
				go.SetActive(true);
			}
		}
		
		foreach (GameObject go in _objectsToDisableOnEnd)
		{
			if (null != go)
			{
				go.SetActive(false);
			}
		}
	}
	
	private void  RaiseCheckForWaypointTriggers(int currentWaypoint)
	{
		// Only enables, never disables: each entry whose target waypoint is the waypoint at this
		// index turns its object on. Only the curve path calls this.
		if (_objectsToEnableAtWaypoint.Length > 0)
		{
			for (int i=0;i<_objectsToEnableAtWaypoint.Length; i++)
			{
				if (_objectsToEnableAtWaypoint[i]._targetWaypoint != null &&
					_objectsToEnableAtWaypoint[i]._targetWaypoint == _waypoints[currentWaypoint] &&
					_objectsToEnableAtWaypoint[i]._targetObject != null)
				{
					_objectsToEnableAtWaypoint[i]._targetObject.SetActive(true);
				}
			}
		}
	}
}
