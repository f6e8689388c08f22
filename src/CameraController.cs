/*
 * Moves an orthographic camera smoothly toward a target position and zoom size. The setters clamp
 * the target position into a fixed box and the size into the min/max range. RefreshOffsetTarget
 * turns the target into the point the camera actually heads for, _offsetPosition. Each frame,
 * Update moves the transform and orthographicSize toward those goals at a speed that grows with
 * the remaining gap. PushState and PopState save and restore targets on a stack, and PopState
 * returns a coroutine that ends once Moving is false. Keyboard panning runs only while
 * TargetLocked is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public  class CameraController :MonoBehaviour
{
	// Public Data
	public float CameraSizeMin = 1.5f;
	public float CameraSizeMax = 11f;

	public Vector2 ViewportOffset;
	public float Speed = 10f;

	// State	
	#region States	
	private Stack<CameraState> _cameraStates;
	/// <summary>
	/// Holds the target values, not the current ones, so restoring a state restarts the smooth move
	/// back toward them.
	/// </summary>
	private struct CameraState
	{
		public Vector3 targetPosition;
		public float targetSize;
		public bool useWorldOffset;
	}
			
	#endregion
	
	// Components
	public Camera Camera { get; private set;}

	// Private Data
	private Vector3 _offsetPosition;	
	private Vector3 _targetPosition;
	private float _targetSize;
	private float _savedSize;
	
	private Bounds _bounds;
	private bool _useWorldOffset =true;
	private float _savedZ=-50;
	
	// Public Properties
	public bool UseWorldOffset{
		get { return _useWorldOffset;}
		set{
			if(_useWorldOffset != value)
			{
				_useWorldOffset = value;
				RefreshOffsetTarget();
			}
		}
	}
	public Vector2 TargetPosition{
		get{ return _targetPosition; }
		set{ 
			// The Vector2 becomes a Vector3 with z 0, and ClosestPoint clamps x into -6.5..25.5
			// and y into -5.5..26.5. The z that comes back is overwritten on the next lines.
			if(!_bounds.Contains(value))
			{
				value = _bounds.ClosestPoint(value);
			}
			_targetPosition = value;
			_targetPosition.z = _savedZ;
			RefreshOffsetTarget();
		}
	}
	private void RefreshOffsetTarget()
	{
		_offsetPosition = _targetPosition;
		if(UseWorldOffset)
		{
			// This is the world-space shift between the viewport centre and the centre moved by
			// ViewportOffset. For example, an offset of (0.1, 0) moves the aim by a tenth of the
			// view width. It depends on the current orthographicSize, so Update calls this again
			// whenever the size changes.
			_offsetPosition += Camera.ViewportToWorldPoint(ViewportOffset+Vector2.one/2) - Camera.ViewportToWorldPoint(Vector2.one/2);
		}
		_offsetPosition.z = _savedZ;
	}
	public float TargetSize{
		get{ return _targetSize;}
		set{ 
			value = Mathf.Clamp(value, CameraSizeMin, CameraSizeMax);
			
			if (_targetSize != value)
				_targetSize = value;
		}
	}
	
	public bool TargetLocked { get; set;}
	public bool Moving { get{ 
			// Vector3 inequality in Unity is approximate, but the size comparison is exact. It
			// still settles because Mathf.MoveTowards lands exactly on its target.
			return transform.position!=_offsetPosition || Camera.orthographicSize!=_targetSize;
		}}
	#region Mono
	
	private void Awake()
	{
		Camera = GetComponent<Camera>();
		_offsetPosition = transform.position;
		// The z is captured once here, and every later target is forced onto this depth.
		_savedZ = transform.position.z;
		_savedSize = Camera.orthographicSize;
		
		_cameraStates = new Stack<CameraState>();
		_targetSize = Camera.orthographicSize;
		// The centre and size give an x range of -6.5..25.5 and a y range of -5.5..26.5. The box
		// has zero depth.
		_bounds = new Bounds(new Vector3(9.5f,10.5f,_savedZ), new Vector3(32,32,0));
	}
	#region Legacy Mostly
	public void PushState()
	{
		CameraState state = new CameraState();
		state.targetPosition = TargetPosition;
		state.targetSize = TargetSize;
		state.useWorldOffset =UseWorldOffset;
		_cameraStates.Push(state);
	}
	/// <summary>
	/// If the stack is empty, the targets stay as they are, but the returned coroutine still waits
	/// for any motion in progress to finish.
	/// </summary>
	public Coroutine PopState()
	{
		if(_cameraStates.Count >0)
		{
			CameraState state = _cameraStates.Pop();
			TargetPosition = state.targetPosition;
			TargetSize = state.targetSize;
			UseWorldOffset= state.useWorldOffset;
		}
		return StartCoroutine(WaitForDoneMoving());
	}
	private IEnumerator WaitForDoneMoving()
	{
		while(Moving)
		{
			yield return null;
		}
	}
	public void MoveTarget(Vector2 movement)
	{
		TargetPosition+=movement;
		// Snaps the camera straight to the new position, skipping the smoothing that Update
		// applies.
		Camera.transform.position = _offsetPosition;
	}
	public void SetSize(float newSize)
	{
		TargetSize = newSize;
		Camera.orthographicSize = TargetSize;
	}
	#endregion
	private void Update()
	{
		if(!TargetLocked)
		{
			CheckInput();
		}
		// Manage Zoom & position
		if(transform.position != _offsetPosition)
		{
			// Lerp Position
			Vector3 offsetVector = _offsetPosition-transform.position;
			// The speed is four times the remaining distance, with a floor of 1 unit per second. A
			// 2-unit gap moves at 8 units per second, while a 0.1-unit gap moves at 1, so the last
			// stretch is linear and ends exactly on the target.
			float speed = Mathf.Max(offsetVector.magnitude*4,1f);
			transform.position = Vector3.MoveTowards(transform.position, _offsetPosition, speed*Time.deltaTime);
		}
		if(Camera.orthographicSize != TargetSize)
		{
			float size  = TargetSize - Camera.orthographicSize;
			// Works the same way at three times the size gap. A gap of 4 zooms at 12 per second,
			// and small gaps zoom at 1.
			float sizeSpeed = Mathf.Max(Mathf.Abs(size*3),1f);
			Camera.orthographicSize = Mathf.MoveTowards(Camera.orthographicSize, TargetSize, sizeSpeed*Time.deltaTime);
			RefreshOffsetTarget();
		}
	}
	private void CheckInput()
	{
		if(!TargetLocked)
		{
			//handle key presses
			if(!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
			{
				bool moved = false;
				Vector2 move = Vector2.zero;
				// Panning scales with zoom, so at size 4 a held key moves the target 12 units per
				// second. Keys on opposite sides cancel each other out.
				float panSpeed = (Camera.orthographicSize*3);
				if(Input.GetKeyDown("h"))
				{
					// Centres on the player and zooms to size 4, which is then clamped into the
					// size range.
					TargetPosition = GameManager.Instance.Player.transform.position;
					TargetSize =4;
					moved = true;
				}
				if(Input.GetKey("a"))
				{
					move.x+=-panSpeed;
					moved = true;}
				if(Input.GetKey("d")){
					move.x+=panSpeed;
					moved = true;
				}
				if(Input.GetKey("s")){
					move.y+=-panSpeed;
					moved = true;
				}
				if(Input.GetKey("w")){
					move.y+=panSpeed;
					moved = true;
				}
				if(Input.GetKeyDown("z")){
					moved=true;
				}
				
				if(moved)
				{
					TargetPosition+=move*Time.deltaTime;
				}
			}
		}
	}
	#endregion
}
