/*
 * Moves a 2D body over scrolling tile terrain with its own simple physics. Every Update refreshes
 * the ray origins and tolerances and raycasts against the Tile layer to decide between ground and
 * wall, pushing the body out of overlap. It then applies gravity and moves by its speeds. When
 * grounded, on a wall or buoyant, it also shifts left with the tile scroll. Speeds and contact
 * flags are shared between these steps and can be written from outside through the YSpeed and
 * XSpeed setters. Trigger callbacks forward contacts with live, non-following actors on
 * interactable layers to the sibling ObjectActorInteractive.
 */
using UnityEngine;

public class ObjectPhysics : MonoBehaviour
{
	#region variable_definition
	[SerializeField]
	private bool isDebug = false;
	private bool isInited = false;
    [SerializeField]
    private bool isBuoyant = false;
    [SerializeField]
    private bool shouldWalkAgainstTile = false;
    [SerializeField]
    private bool shouldNotCaughtByWall = false;
	[SerializeField]
	private int knockBackWeight = 0;

    #region simulation
		[SerializeField]
		private bool isApplyingGravity = true;
		#region speed
		[SerializeField]
		private float ySpeed = 0f; // initial speed
		/// <summary>
		/// Both are overwritten by SetEpsillon in each Update before any raycast reads them.
		/// </summary>
		private float xEpsilon = 1f;
		private float yEpsilon = 1f;
		[SerializeField]
		private float minYEpsilon = 10f;
		[SerializeField]
		private float maxXEpsilion = 40f;         
		[SerializeField]
		private float xSpeed = 0f; // initial speed
		#endregion
		#region flag
        [SerializeField]
        private bool isFollowing = false;
        [SerializeField]
        private bool isInteractingWithOthers = false;
        [SerializeField]
        private bool isOnGround = false;
        private bool isCollidedGroundPreviously = false;

        [SerializeField]
        private bool isOnWall = false;
        /// <summary>
        /// Latches true on the first wall contact and is cleared only by Reset; ProcessTileMovement
        /// reads it.
        /// </summary>
        private bool isOnWallEver = false;

		private bool isLeftOnGround = false;
		private bool isRightOnGround = false;
		#endregion
        #region modulate
        [SerializeField]
        private float bounceCoefficient = 0f;
		#endregion
        #region calc
        private float height = 0f;
        private float width = 0f;
        private Vector2 bottomCenter;
        private Vector2 leftGroundRayOrigin;
        private Vector2 rightGroundRayOrigin;
        private Vector2 leftWallRayOrigin;
        private Vector2 rightWallRayOrigin;
        private int layerMask;
		/// <summary>
		/// While grounded, the ground raycast runs once every raycastIntervalForUpdate + 1 updates.
		/// With 3, the counter goes 1, 2, 3 over three skipped frames, and the fourth frame casts
		/// again.
		/// </summary>
		private int raycastIntervalForUpdate = 3;
		private int updateSinceLastRaycast = 0;
		#endregion
	#endregion
	#region reference
    [SerializeField]
    private Transform visualization;
    private ObjectActorInteractive actor;
    private BoxCollider2D collider2D;
    #endregion
    #endregion

	#region common_function
	public bool ShouldApplyGravity{
		get{
			return this.isApplyingGravity;
		}
		set{
			this.isApplyingGravity = value;
		}
	}
    public bool IsBuoyant
    {
        get
        {
            return isBuoyant;
        }
        set
        {
            isBuoyant = value;
        }
    }
    public bool ShouldWalkAgainstTile
    {
        get
        {
            return shouldWalkAgainstTile;
        }
        set
        {
            shouldWalkAgainstTile = value;
        }
    }
	public int KnockBackWeight
	{
		get{
			return knockBackWeight;
		}
		set{
			knockBackWeight = value;
		}
	}
	public float YSpeed{
		get{
			return ySpeed;
		}
		set{
			// Init lets other components set speeds before this component's Start has run.
			Init ();
            // On the ground only positive values are taken, so a jump goes through while zero or
            // downward writes are dropped; in the air any value is accepted.
            if (isOnGround)
            {
                if (value > 0f)
                {
                    ySpeed = value;
                }
            }
            else
            {
                ySpeed = value;
            }
		}
	}
	public float XSpeed{
		get{
			return xSpeed;
		}
		set{
			Init ();
			// While on a wall, writes to horizontal speed are ignored.
			if (this.isOnWall) {
				return;
			}
			xSpeed = value;
		}
	}
    public bool IsFollowing
    {
        get
        {
            return isFollowing;
        }
        set
        {
            isFollowing = value;
        }
    }
    public bool IsInteractingWithOthers
    {
        get
        {
            return isInteractingWithOthers;
        }
        set
        {
            isInteractingWithOthers = value;
        }
    }
    public bool IsOnGround
    {
        get
        {
            return isOnGround;
        }
    }
	public bool IsOnWall{
		get{
			return isOnWall;
		}
	}
	public bool IsLeftNotOnGroundRightOnGround{
		get{
			return ( !isLeftOnGround ) && isRightOnGround;
		}
	}
	public bool IsRightNotOnGroundLeftOnGround{
		get{
			return ( isLeftOnGround ) && ( !isRightOnGround );
		}
	}

	public Vector2 BottomCenter{
		get{
			Init();
			return bottomCenter;
		}
	}
    public Transform InterpolatedVisualization
    {
        get
        {
            return visualization;
        }
    }
	#endregion

	#region initialization
    void Start()
    {
        Init();
    }
    #endregion

	#region update
    void Update()
    {
        // Origins and tolerances come first so the raycasts use this frame's position and speed.
        // Gravity runs after the ground check, so a body that has just landed gains no downward
        // speed.
        SetOrigins();
		SetEpsillon();

		CheckOnGroundOnWall ();
        ProcessGravity();
        ProcessMovement();
        ProcessTileMovement();

    }
	#endregion

    #region creation_caching
    void OnSpawned()
    {
        Reset();
    }

    void OnDespawned()
    {
        Reset();
    }

    /// <summary>
    /// Clears motion and contact state and rebuilds bounds and ray origins, so a reused instance
    /// starts at rest and off any ground or wall.
    /// </summary>
    void Reset()
    {
        Init();

		isCollidedGroundPreviously = false;
		isOnWallEver = false;

        isOnGround = false;
		isOnWall = false;

		isLeftOnGround = false;
		isRightOnGround = false;

		xSpeed = 0f;
		ySpeed = 0f;

        RecalcBounds();
        SetOrigins();
    }

    public void Init()
    {
        if (isInited)
        {
            return;
        }
        else
        {
            // The flag is set before Reset runs because Reset calls Init again; otherwise the two
            // would recurse.
            isInited = true;

            layerMask = LayerMask.NameToLayer("Tile");
            // Turns the layer index into the single-bit mask Physics2D.Raycast expects, e.g. layer
            // 8 becomes 256.
            layerMask = 1 << layerMask;

            actor = gameObject.GetComponent<ObjectActorInteractive>();
            collider2D = gameObject.GetComponent<BoxCollider2D>();

            Reset();
        }
    }
    #endregion
    #region process
	void ProcessTileMovement(){
        // Walking actors skip the tile scroll while alive and until their first wall contact. With
        // no actor component, this exit is never taken.
        if (shouldWalkAgainstTile 
            && ( !isOnWallEver ) && actor != null && ( !actor.IsDying ) )
        {
            return;
        }

		if ( shouldNotCaughtByWall )
		{
			return;
		}

		// Moves the body left by TileResultSpeed times deltaTime, so it travels with the tiles
		// only while resting on them, against a wall or floating.
		if ( isOnGround || isOnWall || isBuoyant ) {
			transform.position -= new Vector3 ( TileController.Instance.TileResultSpeed * Time.deltaTime, 0f, 0f );
		}
	}
	void ProcessMovement(){
		transform.position += new Vector3 ( xSpeed, ySpeed, 0f ) * Time.deltaTime;

		// AbyssHeight acts as a floor: positions below it are clamped to it, and a following
		// object is lifted to y = 100 instead.
		if ( transform.position.y <= PhysicsController.Instance.AbyssHeight ) {
			transform.position = new Vector3 ( transform.position.x, PhysicsController.Instance.AbyssHeight, transform.position.z );
			if( isFollowing ){
				transform.position = new Vector3 ( transform.position.x, 100f, transform.position.z );
			}
		}
	}
	void ProcessGravity(){
        if (isBuoyant)
        {
            return;
        }

		if ( !isApplyingGravity ) {
			return;
		}

		// Gravity only builds up while airborne. On the ground, leftover downward speed is zeroed
		// and upward speed is kept so a jump can leave.
		if (! isOnGround) {
			ySpeed += PhysicsController.Instance.GravityContant * Time.deltaTime;
        }
        else
        {
            if (ySpeed < 0f)
            {
                ySpeed = 0f;
            }
        }

		if( transform.position.y <= PhysicsController.Instance.AbyssHeight )
		{
			ySpeed = 0f;
		}
	}
	void CheckOnGroundOnWall ()
	{
        if (!isApplyingGravity || isBuoyant)
        {
            return;
        }

		// Once on a wall, the whole check is skipped, so the wall state holds until Reset.
		if ( isOnWall ) {
			return;
		}

        // Upward motion marks the body airborne without raycasting and reports floating to the
        // actor.
        if (ySpeed > 0f)
        {
            isOnGround = false;

			if ( actor != null ) {
				actor.OnFloating ();
			}
            return;
        }

		if ( isOnGround && updateSinceLastRaycast < raycastIntervalForUpdate ) {
			updateSinceLastRaycast++;
			return;
		}
		updateSinceLastRaycast = 0;

        #region setting_interim_var
        bool shouldWallPushExist = false;
        bool shouldGroundPushExist = false;
        bool shouldCollidedPreviously = this.isOnGround;

        Vector2 wallPush = Vector2.zero;
        Vector2 groundPush = Vector2.zero;

		isLeftOnGround = false;
		isRightOnGround = false;
		#endregion

        // The ray starts one body height above the bottom-right corner and reaches height +
        // yEpsilon down, so it finds a tile top from the box's top down to yEpsilon below its
        // bottom. groundPush is the overlap: with height 2, a hit 1.5 away lifts the body 0.5, and
        // a hit 2.5 away pulls it 0.5 down onto the tile.
        RaycastHit2D hitInfo = Physics2D.Raycast ( rightGroundRayOrigin, Vector2.up * -1f, height + yEpsilon, layerMask  );
        if ( hitInfo.transform != null )
        {
            groundPush = Vector2.up * ( height - Vector2.Distance ( rightGroundRayOrigin, hitInfo.point ) );
			isRightOnGround = true;
        }
        // The left corner is cast only when the right one misses; a right hit also marks the left
        // side as on ground.
        if ( !isRightOnGround ) {
			hitInfo = Physics2D.Raycast ( leftGroundRayOrigin, Vector2.up * -1f, height + yEpsilon, layerMask  );
			if ( hitInfo.transform != null )
			{
				groundPush = Vector2.up * ( height - Vector2.Distance ( leftGroundRayOrigin, hitInfo.point ) );
				isLeftOnGround = true;
			}
        } else {
			isLeftOnGround = true;
		}

		if (isLeftOnGround || isRightOnGround) {
			shouldGroundPushExist = true;
		} else {
			shouldGroundPushExist = false;
		}

		if ( ( ! shouldGroundPushExist ) && ( ! isFollowing ) ) {
			// The ray starts at the box's bottom-left corner and runs right for width + xEpsilon.
			// wallPush moves the body left by the overlap, e.g. width 1 and a hit 0.8 away give
			// -0.2 on x. It is cast only when no ground was found and the body is not following.
			hitInfo = Physics2D.Raycast ( rightWallRayOrigin, Vector2.right, Mathf.Abs ( width + xEpsilon ), layerMask );
			if ( hitInfo.transform != null )
			{
				wallPush -= Vector2.right * ( width - Vector2.Distance ( rightWallRayOrigin, hitInfo.point ) );
				shouldWallPushExist = true;
			}
			else
			{
				shouldWallPushExist = false;
			}
		}

		if ( shouldGroundPushExist && shouldWallPushExist ) {
			// A ground overlap smaller than yEpsilon counts as standing on ground; a larger one is
			// treated as being inside a tile side, that is, a wall.
			if ( Mathf.Abs( groundPush.y ) < yEpsilon ) {
				if ( isDebug ) {
					Debug.Log ( "a" );
				}

				isOnWall = false;

				if ( ! shouldNotCaughtByWall ) {
                    isOnGround = true;

					// The reflected speed is bounceCoefficient times the fall speed. With
					// coefficient 0.5 and ySpeed -20 it is 10, above 5, so the body bounces up at
					// 10 and is not snapped. Reflected speeds of 5 or less apply groundPush
					// instead.
					if ( ySpeed < 0 || groundPush.y != 0 )
					{
						float increasedNewYSpeed = bounceCoefficient * ySpeed * -1;
						if ( increasedNewYSpeed <= 5f )
						{
							transform.position += new Vector3 ( groundPush.x, groundPush.y, 0f );
						}
						else
						{
							ySpeed = increasedNewYSpeed;
						}
					}
					if ( ySpeed < 0 )
					{
						ySpeed = 0f;
					}
				}
            }
            else
            {
				if ( isDebug ) {
					Debug.Log ( "b" + Mathf.Abs( groundPush.y ) + "," + yEpsilon);
				}

                isOnGround = false;

				if ( ! shouldNotCaughtByWall ) {
					isOnWall = true;
					isOnWallEver = true;
					transform.position += new Vector3 ( wallPush.x, wallPush.y, 0f );
				}
            }
		} else if ( shouldGroundPushExist & ( ! shouldWallPushExist ) ) {
			if ( isDebug ) {
				Debug.Log ( "c" );
			}

			isOnWall = false;

			if ( ! shouldNotCaughtByWall ) {
				isOnGround = true;

				// Same bounce-or-snap rule as the ground-and-wall case above.
				if ( ySpeed < 0 || groundPush.y != 0 )
				{
					float increasedNewYSpeed = bounceCoefficient * ySpeed * -1;
					if ( increasedNewYSpeed <= 5f )
					{
						transform.position += new Vector3 ( groundPush.x, groundPush.y, 0f );
					}
					else
					{
						ySpeed = increasedNewYSpeed;
					}
				}
				if ( ySpeed < 0 )
				{
					ySpeed = 0f;
				}
			}
		} else if ( ( ! shouldGroundPushExist ) && shouldWallPushExist ) {
			if ( isDebug ) {
				Debug.Log ( "d" );
			}

			isOnGround = false;

			if ( ! shouldNotCaughtByWall ) {
				isOnWall = true;
				isOnWallEver = true;
				transform.position += new Vector3 ( wallPush.x, wallPush.y, 0f );
			}
		} else if ( ( ! shouldGroundPushExist ) && ( ! shouldWallPushExist ) ) {
			if ( isDebug ) {
				Debug.Log ( "e" );
			}

			isOnGround = false;
			isOnWall = false;
		}

        // Runs only on the change from airborne to grounded while off a wall. A bounce speed set
        // above undoes the landing so the body rises again; otherwise horizontal speed stops at
        // touchdown.
        if (( !isOnWall ) && shouldCollidedPreviously != isOnGround && isOnGround)
        {
			if ( actor != null ) {
				actor.OnLanding();
			}
			if ( ySpeed > 0f ) {
				isOnGround = false;
			} else {
				xSpeed = 0;
			}
        }
		// Every check that gets this far and finds neither ground nor wall reports floating to the
		// actor.
		if ( ( ! isOnWall ) && ( ! isOnGround ) && actor != null ) {
			actor.OnFloating ();
		}
	}
    #endregion

    #region collider_collision_related
    void OnTriggerEnter2D(Collider2D collider)
    {
        if ( actor != null && actor.IsDying ) {
            return;
        }

        if (isFollowing)
        {
            return;
        }

        if (!isInteractingWithOthers)
        {
            return;
        }

        // Builds the single-bit mask of the other collider's layer and tests it against the
        // actor's interactable mask.
        LayerMask layerMaskOther = (1 << collider.gameObject.layer);

		if ((layerMaskOther.value & actor.LayerMaskInteractable.value) > 0) {
			ObjectActor anotherActor = collider.gameObject.GetComponent<ObjectActor> ();
			// Contacts are forwarded only when the other actor is alive and has an ObjectPhysics
			// that is not following; the stay and exit handlers apply the same filter.
			if (anotherActor != null && actor != null) {
                if (anotherActor.IsDying)
                {
                    return;
                }

                ObjectPhysics anotherPhysics = anotherActor.GetComponent<ObjectPhysics>();

                if (anotherPhysics == null || anotherPhysics.IsFollowing)
                {
                    return;
                }

				actor.OnOtherEntering (anotherActor);
			}
		}
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (actor != null && actor.IsDying)
        {
            return;
        }
        if (isFollowing)
        {
            return;
        }

        if (!isInteractingWithOthers)
        {
            return;
        }

        LayerMask layerMaskOther = (1 << collider.gameObject.layer);

		if ((layerMaskOther.value & actor.LayerMaskInteractable.value) > 0) {
			ObjectActor anotherActor = collider.gameObject.GetComponent<ObjectActor> ();
			if (anotherActor != null && actor != null) {
                if (anotherActor.IsDying)
                {
                    return;
                }

                ObjectPhysics anotherPhysics = anotherActor.GetComponent<ObjectPhysics>();

                if (anotherPhysics == null || anotherPhysics.IsFollowing)
                {
                    return;
                }

				actor.OnOtherStaying (anotherActor);
			}
		}
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (actor != null && actor.IsDying)
        {
            return;
        }

        if (isFollowing)
        {
            return;
        }

        if (!isInteractingWithOthers)
        {
            return;
        }

        LayerMask layerMaskOther = (1 << collider.gameObject.layer);

		if ((layerMaskOther.value & actor.LayerMaskInteractable.value) > 0) {
			ObjectActor anotherActor = collider.gameObject.GetComponent<ObjectActor> ();
			if (anotherActor != null && actor != null) {
                if (anotherActor.IsDying)
                {
                    return;
                }

                ObjectPhysics anotherPhysics = anotherActor.GetComponent<ObjectPhysics>();

                if (anotherPhysics == null || anotherPhysics.IsFollowing)
                {
                    return;
                }

				actor.OnOtherExiting (anotherActor);
			}
		}
    }
    #endregion
    #region calcuation
    public void SetCollisionBound(Vector2 valueToUse, bool isRightAlign){
        BoxCollider2D aCollider2D = this.collider2D;
        aCollider2D.size = valueToUse;
        if (isRightAlign)
        {
            // Right alignment offsets the box by half its width so it spans from the pivot to the
            // right: size (2, 1) gives center (1, 0) and local x from 0 to 2.
            aCollider2D.center = new Vector2(valueToUse.x / 2f, 0);
        }
        else
        {
            aCollider2D.center = Vector2.zero;
        }
        // Bounds and ray origins depend on the collider size, so both are rebuilt before the next
        // raycast.
        RecalcBounds();
        SetOrigins();
    }
    private void RecalcBounds()
    {
        // Width and height are in world units: a local x scale of 2 with collider width 1.5 gives
        // width 3.
        width = transform.localScale.x * collider2D.size.x;
        height = transform.localScale.y * collider2D.size.y;
    }
    private void SetOrigins()
    {
        // bottomCenter is the midpoint of the collider's lower edge; the ground ray origins sit a
        // full height above its two bottom corners.
        bottomCenter = new Vector2(transform.position.x, transform.position.y) + collider2D.center - height * 0.5f * Vector2.up;

        rightGroundRayOrigin = ( bottomCenter + Vector2.right * ( width * 0.5f ) + Vector2.up * height);
        leftGroundRayOrigin = ( bottomCenter - Vector2.right * ( width * 0.5f ) + Vector2.up * height);

        rightWallRayOrigin = bottomCenter - Vector2.right * ( width * 0.5f );
        leftWallRayOrigin = bottomCenter + Vector2.right * ( width * 0.5f );
    }

	void SetEpsillon(){
		// xEpsilon is the distance the tiles plus the body cover this frame, capped at
		// maxXEpsilion. yEpsilon is the fall distance this frame but at least minYEpsilon: ySpeed
		// -600 over 0.02 s gives 12, while -100 gives 2, which is raised to 10.
		xEpsilon = Mathf.Min( ( TileController.Instance.TileResultSpeed + xSpeed ) * Time.deltaTime , maxXEpsilion );
		yEpsilon = Mathf.Max( -1 * ( ySpeed * Time.deltaTime ) , minYEpsilon );
	}
    #endregion
}
