/*
 * Turns an object toward a camera and sets its height from its parent's collider. On the first
 * Start or LateUpdate, Init fills in the parent's collider and the main camera when none were
 * assigned. It then moves the object's y to the foot, center or head of that collider's bounds.
 * Each LateUpdate runs Rotate, which picks a facing direction from the camera and applies one of
 * three axis rules.
 */
using UnityEngine;

public class ObjectBillboard : MonoBehaviour {
    [SerializeField]
    private Collider collisionToConsider = null;
    [SerializeField]
	private Transform cameraToConsider = null;

	private bool isInited = false;
	#region setting
	[SerializeField]
	private BillboardOrientation orientation;
	[SerializeField]
	private BillboardAxis axisMode;
	[SerializeField]
    private BillboardAttachPosition attachedPosition = BillboardAttachPosition.FOOT;

    /// <summary>
    /// Set by the first Rotate call; with onlyApplyOnce true it ends every later call before any
    /// rotation.
    /// </summary>
    private bool didAppliedBillboard = false;
    [SerializeField]
    private bool onlyApplyOnce = true;
    public bool OnlyApplyOnce
    {
        get
        {
            return onlyApplyOnce;
        }
        set
        {
            onlyApplyOnce = value;
        }
    }
	#endregion

	#region initialization
	void Start()
	{
		Init ();
	}
	#endregion

	#region update
    /// <summary>
    /// LateUpdate runs after all Update calls in the frame, so the camera's final pose for that
    /// frame is used.
    /// </summary>
    void LateUpdate()
	{
		Rotate ();
	}
	#endregion

	#region process
	void Rotate()
	{
		Init ();

        if (onlyApplyOnce && didAppliedBillboard)
        {
            return;
        }
        didAppliedBillboard = true;

		Vector3 lookerNormalDirection;

		// Viewport mode uses the camera ray through the object's own screen point, so off-center
		// objects tilt toward the eye under perspective. The other mode uses the camera's forward
		// vector for every object.
		if ( orientation == BillboardOrientation.VIEWPORT_ORIENTED ) {
			Vector3 viewportPositionOfParent = cameraToConsider.camera.WorldToViewportPoint ( transform.position );
			lookerNormalDirection = cameraToConsider.camera.ViewportPointToRay( viewportPositionOfParent ).direction;
		} else {
			lookerNormalDirection = ( cameraToConsider.transform.rotation * Vector3.forward );
		}

		if ( axisMode == BillboardAxis.AXIAL_ORIGINAL ) {
			// Removes the component along the object's up axis so it only spins about that axis,
			// e.g. direction (0, 0.6, 0.8) with up (0, 1, 0) becomes (0, 0, 0.8).
			Vector3 filteredLookerDirection = lookerNormalDirection - ( ( Vector3.Dot ( lookerNormalDirection, transform.up ) ) * transform.up );
			transform.LookAt ( transform.position + filteredLookerDirection, transform.up );
		} else if ( axisMode == BillboardAxis.SCREEN_ALIGHNED ) {
			transform.LookAt ( transform.position + lookerNormalDirection, cameraToConsider.transform.rotation * Vector3.up );
		} else {
			transform.LookAt ( transform.position + lookerNormalDirection );
		}
	}
	#endregion

	#region calculation
	private void Init()
	{
		if ( isInited ) {
			return;
		} else {
			isInited = true;
		}

		if ( collisionToConsider == null ) {
            collisionToConsider = transform.parent.collider;
		}
		if ( cameraToConsider == null ) {
			cameraToConsider = Camera.mainCamera.transform;
		}

		if( attachedPosition == BillboardAttachPosition.FOOT ){
			transform.position = new Vector3 ( transform.position.x, GetFootPositionOfParent().y, transform.position.z );
		}else if( attachedPosition == BillboardAttachPosition.CENTER ){
			transform.position = new Vector3 ( transform.position.x, GetCenterPositionOfParent().y, transform.position.z );
		}else{
			transform.position = new Vector3 ( transform.position.x, GetHeadPositionOfParent().y, transform.position.z );
		}
	}

	/// <summary>
	/// Without a collider, this getter and the other two return the object's own position, so Init
	/// leaves y unchanged.
	/// </summary>
	private Vector3 GetFootPositionOfParent()
	{
        if (collisionToConsider != null )
		{
            return (collisionToConsider.bounds.center + collisionToConsider.bounds.extents.y * Vector3.down);
		}
		else
		{
			return transform.position;
		}
	}

	private Vector3 GetCenterPositionOfParent()
	{
        if (collisionToConsider != null)
		{
            return collisionToConsider.bounds.center;
		}
		else
		{
			return transform.position;
		}
	}

	private Vector3 GetHeadPositionOfParent()
	{
        if (collisionToConsider != null)
		{
            return (collisionToConsider.bounds.center + collisionToConsider.bounds.extents.y * Vector3.up);
		}
		else
		{
			return transform.position;
		}
	}
	#endregion
}
