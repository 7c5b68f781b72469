/*
 * Drives a dragged object and a separate look-at target toward this component's position by
 * setting their rigidbody velocities on every physics step. StartFollow records the dragged object
 * and moves its whole hierarchy onto the "draggable" layer, and EndFollow or OnDisable puts the
 * saved layer back and clears the references. While nothing is being dragged, LookAtCentre and
 * LookAtFriedge move this transform instead. The look-at target then chases that position in
 * FixedUpdate.
 */
using UnityEngine;

public class Following : MonoBehaviour
{
	[SerializeField] private Transform _dragTarget;
    [SerializeField] private Transform _lookAtTarget;
    [SerializeField] private Collider _rightBorder;
    [SerializeField] private Collider _bottomBorder;

	[SerializeField] private Transform _pandaMouth;

	[SerializeField] private float _speed = 3f;
	[SerializeField] private Vector3 _lookAtFridgePosition = new Vector3(-0.691f, 1.031f, -0.85f);

	/// <summary>
	/// Set only by StartFollow and cleared by EndFollow and OnDisable; it gates FollowUpdate and
	/// both LookAt methods.
	/// </summary>
	private bool _isFollow;
	private Rigidbody _dragTargetRigidbody;
	private Renderer _dragTargetRenderer;
	/// <summary>
	/// Captured in StartFollow before the layer change so the release paths can restore it on every
	/// child.
	/// </summary>
	private int _dragTargetBaseLayer;
	[SerializeField] private Rigidbody _lookAtTargetRigidbody;
	private const string COLLIDER_LAYER_NAME = "feeding_plane";
	private const string DRAGGABLE_LAYER = "draggable";
	[SerializeField] private bool _needClamp = true;

	public Vector3 DrugTargetBoundsMax
	{
		get
		{
			// Max corner of the first child MeshRenderer's world bounds, or zero when nothing is
			// held.
			return _dragTarget ? _dragTarget.GetComponentInChildren<MeshRenderer>().bounds.max : Vector3.zero;
		}
	}

	private void OnDisable()
	{
		// Unlike EndFollow, this tolerates having no target, so disabling mid-drag still restores
		// the original layer.
		if(_dragTarget != null)
		{
			SetLayer(_dragTarget.gameObject, _dragTargetBaseLayer);
		}
		_isFollow = false;
		_dragTarget = null;
		_dragTargetRigidbody = null;
		_dragTargetRenderer = null;
	}

	public Vector3 DrugTargetCenter
	{
		get
		{
			return _dragTarget ? _dragTarget.GetComponentInChildren<MeshRenderer>().bounds.center : transform.position;
		}
	}

	/// <summary>
	/// dragTarget must be non-null; every cached component comes from it.
	/// </summary>
	public void StartFollow(Transform dragTarget)
	{
		_dragTarget = dragTarget;
		_dragTargetRenderer = _dragTarget.GetComponentInChildren<Renderer>();
		_dragTargetRigidbody = _dragTarget.GetComponent<Rigidbody>();
		_dragTargetBaseLayer = _dragTarget.gameObject.layer;
		SetLayer(_dragTarget.gameObject, LayerMask.NameToLayer(DRAGGABLE_LAYER));
		_isFollow = true;
	}

	public GameObject EndFollow()
	{
		// Requires a prior StartFollow, since _dragTarget is dereferenced without a check.
		GameObject returnValue = _dragTarget.gameObject;
		SetLayer(_dragTarget.gameObject, _dragTargetBaseLayer);
		_isFollow = false;
		_dragTarget = null;
		_dragTargetRigidbody = null;
		_dragTargetRenderer = null;
		return returnValue;
	}

	public void LookAtCentre()
	{
		if(!_isFollow)
		{
			Vector3 point = Vector3.zero;
			RaycastHit hit;
			Vector3 direct = _pandaMouth.position - Camera.main.transform.position;
			// Casts from the camera through the panda mouth against feeding_plane only; on a miss
			// the position falls back to the world origin.
			if(Physics.Raycast(Camera.main.transform.position, direct, out hit, float.PositiveInfinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
			{
				point = hit.point;
			}
			transform.position = point;
		}
	}

	public void LookAtFriedge()
	{
		if(!_isFollow)
		{
			transform.position = _lookAtFridgePosition;
		}
	}

	void FixedUpdate()
	{
		if(_isFollow)
		{
			if(_needClamp)
			{
				ClampPosition(_dragTarget);
			}
			FollowUpdate();
		}
		// Runs even when nothing is dragged, so the look target keeps chasing the LookAt
		// positions.
		UpdateLookTarget();
	}

	void FollowUpdate()
	{
		// Chases from the renderer's bounds centre, so the mesh's visual middle converges on this
		// position regardless of pivot.
		Vector3 center = _dragTargetRenderer.bounds.center;
		Vector2 diff2D = (Vector2)(transform.position - center);
		if(_dragTargetRigidbody)
		{
			// The Vector2 cast zeroes z, and the speed is proportional to the gap: a 2-unit gap
			// with _speed 3 and a 0.02 step gives 0.12.
			_dragTargetRigidbody.velocity = diff2D * _speed * Time.deltaTime;
		}
	}

	void ClampPosition(Transform trans)
	{
		Collider col = trans.GetComponentInChildren<Collider>();
		Vector3 pos = trans.position;
		if(col)
		{
			// Right face of _rightBorder plus the object's half-size; for a border centred at x 0
			// with extent 1 and an object extent of 0.5, x cannot drop below 1.5.
			Vector3 rightBorder =
				_rightBorder.bounds.center +
				new Vector3(_rightBorder.bounds.extents.x, 0f, 0f) +
				col.bounds.extents;
			float posX = Mathf.Clamp(pos.x, rightBorder.x, float.PositiveInfinity);

			// The lower limit applies only while the collider's left edge lies left of the bottom
			// border's right edge; otherwise y is unbounded below.
			float posY = col.bounds.min.x < _bottomBorder.bounds.max.x ?
				(_bottomBorder.bounds.center + new Vector3(0, _bottomBorder.bounds.extents.y, 0f) - col.bounds.extents).y :
				float.NegativeInfinity;
			posY = Mathf.Clamp(pos.y, posY, float.PositiveInfinity);
			trans.position = new Vector3(posX, posY, pos.z);
		}
	}

	private void UpdateLookTarget()
	{
		ClampPosition(_lookAtTarget);
		// Same proportional 2D chase as FollowUpdate, but measured from the transform position.
		Vector2 diff2D = (Vector2)transform.position - (Vector2)_lookAtTarget.position;
		if(_lookAtTargetRigidbody)
		{
			_lookAtTargetRigidbody.velocity = diff2D * _speed * Time.deltaTime;
		}
	}

	private void SetLayer(GameObject go, int layerNumber)
	{
		// Passing true includes inactive children, so hidden parts change layer too.
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = layerNumber;
		}
	}
}
