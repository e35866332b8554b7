/*
 * Drives a race camera over a set of cars. Start gathers every car that has an IRDSCarControllerAI
 * into allTargets, picks a start car and builds a car-by-view grid from each car's child
 * IRDSCameraPosition components. While the static initialView flag is set, FixedUpdate flies a
 * gravity-free helper body along IRDSWPManager.waypointsS and the camera follows it. After a key
 * press, or when no waypoint list exists, the camera switches once to the start car and the
 * level's preferred view. LateUpdate then places the camera in one of three ways: road mode jumps
 * between roadside points, orbit mode damps yaw and height behind or beside the target, and
 * zero-distance views copy a fixed mount's pose. The target and view methods keep
 * currentTargetIndex, currentView, target and the copied tuning values in step, and they tell
 * IRDSStatistics which car is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class IRDSCarCamera : MonoBehaviour {
	public float height = 1.0f;
	public float heightDamping = 3.0f;
	public float rotationDamping = 3.0f;
	public float distance = 4.0f;
	public LayerMask obstructionLayers = -1; // Specify which layers to check for obstructions
	
	public Transform target;
	public Transform secondaryTarget;
	public bool roadCamera;
	public GUIText infoText;
	public static bool selectVar; // while true, IRDSStatistics leaves the HUD as it is
	
	/// <summary>
	/// Car the camera settles on after the intro; when it is left empty in the inspector, Start
	/// chooses one.
	/// </summary>
	Transform startTarget;
	/// <summary>
	/// Row in cameraPositions and index into allTargets; the two line up because both are filled in
	/// allTargets order.
	/// </summary>
	int currentTargetIndex;
	int currentView;
	/// <summary>
	/// Set once FixedUpdate has switched to startTarget after the intro, so that switch happens
	/// only once.
	/// </summary>
	bool targetAssigned;
	IRDSLevelLoadVariables levelSettings;
	/// <summary>
	/// Columns are sized to the car with the most views, so cars with fewer views leave null slots,
	/// which changeView skips.
	/// </summary>
	IRDSCameraPosition[,] cameraPositions;
	/// <summary>
	/// One slot per car, left null where the car has no IRDSObjectDepthPointFinder child; filled
	/// only in Start.
	/// </summary>
	Transform[] depthPoints;
	/// <summary>
	/// Horizontal velocity of the target's root body, low-pass filtered in each LateUpdate.
	/// </summary>
	Vector3 smoothedVelocity = Vector3.zero;
	Vector3 currentVelocity = Vector3.zero;
	List<IRDSCarControllInput> allTargets = new List<IRDSCarControllInput>();
	Vector3 zeroOffset = Vector3.zero;
	
	// SetInitialView -------------------------------------------------------------------------------------------
	public static bool initialView = true;
	/// <summary>
	/// Field-of-view bounds and falloff distance used only by road mode in LateUpdate.
	/// </summary>
	public int zoomFactorMin=5;
	public int zoomFactorMax=25;
	public int zoomingDistance=100;
	/// <summary>
	/// Multiplier on the intro fly speed; Start replaces it with the level setting when that
	/// exists.
	/// </summary>
	public float initialViewSpeed=50;
	
	/// <summary>
	/// When non-zero, the camera eases toward this offset in the target's local space instead of
	/// sitting distance behind it.
	/// </summary>
	public Vector3 distanceSides = Vector3.zero;
	
	
	/// <summary>
	/// Static, so the flag is shared by every camera and survives target changes.
	/// </summary>
	public static void SetInitialView(bool flag){
		initialView = flag;
	}
	
	public static bool GetInitialView()
	{
		return initialView;
	}
	
	// GetTarget --------------------------------------------------------------------------------------------------
	/// <summary>
	/// Gets the current target transform.
	/// </summary>
	/// <returns>
	/// The target.
	/// </returns>
	public Transform GetTarget()
	{
		return target;
	}
	
	// Road view mode ---------------------------------------------------------------------------------------------
	public void ActivateRoadCamera()
	{
		roadCamera = true;
	}
	
	public void DeactivateRoadCamera()
	{
		roadCamera = false;
	}
	
	// AddOpponent ------------------------------------------------------------------------------------------------
	public void AddOpponent(IRDSCarControllInput newOpp){
		
		// Cars without a drivetrain are not added, but the view grid is rebuilt in either case.
		if(newOpp.GetDrivetrain() && !allTargets.Contains(newOpp))
		{
			allTargets.Add(newOpp);
		}
		initializeViews();
	}
	
	public bool RemoveOpponent(IRDSCarControllInput Opp){
		// changeTarget runs even when nothing was removed, so the camera always moves on by one
		// car from the rebuilt grid.
		bool removed=allTargets.Remove(Opp);
		initializeViews();
		changeTarget();
		return removed;
	}
	
	/// <summary>
	/// Gets the camera height.
	/// </summary>
	/// <returns>
	/// The height.
	/// </returns>
	public float GetHeight()
	{
		return height;
	}

	/// <summary>
	/// Sets the camera height.
	/// </summary>
	/// <param name='val'>
	/// Value to set to.
	/// </param>
	public void SetHeight(float val)
	{
		height = val;
	}

	/// <summary>
	/// Gets the height damping.
	/// </summary>
	/// <returns>
	/// The height damping.
	/// </returns>
	public float GetHeightDamping()
	{
		return heightDamping;
	}

	/// <summary>
	/// Sets the height damping.
	/// </summary>
	/// <param name='val'>
	/// Value to set to.
	/// </param>
	public void SetHeightDamping(float val)
	{
		heightDamping = val;
	}

	/// <summary>
	/// Gets the rotation damping.
	/// </summary>
	/// <returns>
	/// The rotation damping.
	/// </returns>
	public float GetRotationDamping()
	{
		return rotationDamping;
	}

	/// <summary>
	/// Sets the rotation damping.
	/// </summary>
	/// <param name='val'>
	/// Value to set to.
	/// </param>
	public void SetRotationDamping(float val)
	{
		rotationDamping = val;
	}

	/// <summary>
	/// Gets the distance.
	/// </summary>
	/// <returns>
	/// The distance.
	/// </returns>
	public float GetDistance()
	{
		return distance;
	}

	/// <summary>
	/// Sets the distance.
	/// </summary>
	/// <param name='val'>
	/// Value to set to.
	/// </param>
	public void SetDistance(float val)
	{
		distance = val;
	}
	
	// --------------------------------------------------------------------------------------------------------------------
	// RACE VIEW MODE
	// ---------------------------------------------------------------------------------------------------------------------
	
	int currentWaypoint=0;
	/// <summary>
	/// Index of the road point used last frame; the camera only jumps when the nearest point
	/// changes.
	/// </summary>
	int lastCamPoint=0;
	/// <summary>
	/// Helper position in the current waypoint's local space; its length is the distance test in
	/// initialRaceView.
	/// </summary>
	Vector3 sInitialView = Vector3.zero;
	Vector3 resultInitialView;
	/// <summary>
	/// Created in Start and used as the target during the intro.
	/// </summary>
	GameObject sInitialViewObject;
	
	// ------------------------------------------------------------------------------------------------------------------
	// Get Waypoints from level -----------------------------------------------------------------------------------------
	List<Transform> roadCamPoints;
	
	/// <summary>
	/// After the intro, freeCamera is cleared once this many seconds have passed since
	/// lastDelayTime, unless forceFreeCamera is set.
	/// </summary>
	[HideInInspector]
	public float delayStartTime = 0;
	[HideInInspector]
	public float lastDelayTime = 0;
	[HideInInspector]
	public bool freeCamera = false;
	[HideInInspector]
	public bool forceFreeCamera = false;
	
	//smooth camera over scenery
	[HideInInspector]
	public bool isColliding = false;
	/// <summary>
	/// Seconds the line from target to camera has been blocked; reset to 0 as soon as it is clear.
	/// </summary>
	[HideInInspector]
	public float count =  0.0f;

	//override variables
	[HideInInspector]
	public bool wasOnRoadMode = false;
	
	/// <summary>
	/// Each override flag makes LateUpdate skip one step, so that step is left to other code.
	/// </summary>
	[HideInInspector]
	public bool overrideRotation = false;
	[HideInInspector]
	public bool overrideLookAt = false;
	[HideInInspector]
	public bool overridePosition = false;
	[HideInInspector]
	public bool overrideFieldOfView = false;
	[HideInInspector]
	public bool overrideCollisionCorrection = false;
	
	/// <summary>
	/// Copied from the chosen view by changeView.
	/// </summary>
	[HideInInspector]
	public float sidesDamping = 0.0f;	
	
	[HideInInspector]
	public bool activateDampingSpeed = false;
	
	/// <summary>
	/// Scales every damping rate in LateUpdate; it is 1 whenever speed damping is off or no car is
	/// current.
	/// </summary>
	[HideInInspector]
	public float currentDampingSpeedMultiplier = 0.0f;
	
	public float dampingSpeedMultiplierMin = 0.1f;
	
	public float dampingSpeedMultiplierMax = 1.0f;
	
	public float dampingMinSpeed = 5.0f;
	
	public float dampingMaxSpeed = 20.0f;
	
	/// <summary>
	/// Last waypoint-based yaw, the start point of the next frame's waypoint yaw blend.
	/// </summary>
	[HideInInspector]
	public float lastRotation = 0.0f;
	
	/// <summary>
	/// y is added to yaw after damping, so it applies undamped; x and z are added to the final
	/// angles after LookAt.
	/// </summary>
	public Vector3 externalRotation = Vector3.zero;
	
	private string[] cam = { "Driver", "ExteriorViewFar", "ExteriorViewNear", "FrontBumper", "Hood", "InteriorMiddle", "Roof", "WheelLeft", "WheelRight" };
	
	// Start ------------------------------------------------------------------------------------------------------------
	void Start()
	{
		// Level settings are optional; without them the intro speed and preferred view are never
		// applied.
		if (GameObject.Find("CurrentLevelSettings"))
		{
			levelSettings = GameObject.Find("CurrentLevelSettings").GetComponent<IRDSLevelLoadVariables>();
		}
		startTarget = target;
		if (levelSettings)
		{
			initialViewSpeed = levelSettings.initialViewSpeed;
		}
		
		// Only cars that also carry IRDSCarControllerAI qualify; cars flagged isExternalCarPhysics
		// are taken even without a drivetrain.
		IRDSCarControllInput[] cars = FindObjectsOfType(typeof(IRDSCarControllInput)) as IRDSCarControllInput[];
		foreach (IRDSCarControllInput car in cars)
		{
			IRDSCarControllerAI carAI = car.GetComponent<IRDSCarControllerAI>();
			if (carAI != null && ((car.GetDrivetrain() && !allTargets.Contains(car)) || carAI.isExternalCarPhysics))
			{
				allTargets.Add(car);
			}
		}
		
		int index = 0;
		// The loop keeps the last car with a pilot, so with two piloted cars the later one wins,
		// and index records its row.
		if (!startTarget)
		{
			foreach (IRDSCarControllInput car in allTargets)
			{
				if (car.GetCarPilot())
				{
					startTarget = car.transform;
					currentTargetIndex = index;
				}
				index++;
			}
			if (!startTarget && allTargets.Count > 0)
			{
				startTarget = allTargets[0].transform;
			}
		}
		
		if (allTargets.Count > 0)
		{
			int depthIndex = 0;
			// One entry per car, in the same order as allTargets.
			depthPoints = new Transform[allTargets.Count];
			foreach (IRDSCarControllInput car in allTargets)
			{
				if (car.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>())
				{
					depthPoints[depthIndex] = car.GetComponentInChildren<IRDSObjectDepthPointFinder>().transform;
				}
				depthIndex++;
			}
		}
		
		// The grid must exist before the intro ends, because the FixedUpdate switch calls
		// changeView(preferred), which reads it.
		initializeViews();
		getRoadPoints();
		
		// The helper gets a gravity-free Rigidbody because initialRaceView steers it by velocity
		// and LateUpdate reads target.root.rigidbody.velocity.
		sInitialViewObject = new GameObject();
		sInitialViewObject.AddComponent<Rigidbody>();
		sInitialViewObject.rigidbody.useGravity = false;
		// With a waypoint list, the helper starts on the first waypoint, becomes the target, and
		// the info text is hidden for the intro.
		if (IRDSWPManager.waypointsS != null)
		{
			sInitialViewObject.transform.position = IRDSWPManager.waypointsS[0].position;
			target = sInitialViewObject.transform;
			zeroOffset = Vector3.zero;
			resultInitialView = Vector3.Slerp(zeroOffset, target.InverseTransformPoint(IRDSWPManager.waypointsS[currentWaypoint].position), Time.deltaTime) * 50f;
			infoText.enabled = false;
		}
		// With the intro already off, the freeCamera delay is timed from now.
		if (!initialView)
		{
			lastDelayTime = Time.time;
		}
	}
	
	// FixedUpdate ------------------------------------------------------------------------------------------------------
	void FixedUpdate()
	{
		if (IRDSStatistics.GetCurrentCar() != null && activateDampingSpeed)
		{
			// Mathf.Lerp clamps t, so with the defaults a squared speed of 9 gives (9-5)/20 = 0.2
			// and a multiplier of 0.1+0.2*0.9 = 0.28, while anything over 25 gives 1.
			currentDampingSpeedMultiplier = Mathf.Lerp(dampingSpeedMultiplierMin, dampingSpeedMultiplierMax, (IRDSStatistics.GetCurrentCar().GetCarInputs().body.velocity.sqrMagnitude - dampingMinSpeed) / dampingMaxSpeed);
		}
		else
		{
			currentDampingSpeedMultiplier = 1.0f;
		}
		
		if (initialView)
		{
			initialRaceView();
		}
		else if (!targetAssigned && !freeCamera)
		{
			// The switch needs at least one car; otherwise target is cleared and LateUpdate does
			// nothing.
			if (allTargets.Count > 0)
			{
				IRDSStatistics.startTimerTime = Time.time;
				if (!startTarget)
				{
					startTarget = allTargets[0].transform;
				}
				target = startTarget;
				// The start car must carry IRDSCarControllerAI; changeView(preferred) then moves
				// target to a mount or back to the car.
				IRDSStatistics.SetCurrentCar(target.GetComponent<IRDSCarControllerAI>());
				targetAssigned = true;
				if (levelSettings)
				{
					changeView(levelSettings.preferredCameraView);
				}
			}
			else
			{
				target = null;
			}
		}
		
		// freeCamera clears itself after the delay, while forceFreeCamera keeps it on.
		if (freeCamera && Time.time - lastDelayTime > delayStartTime && !forceFreeCamera)
		{
			freeCamera = false;
		}
	}
	
	// LateUpdate -------------------------------------------------------------------------------------------------------
	void LateUpdate()
	{
		// Free camera leaves the transform alone, except during the intro.
		if (freeCamera && !initialView)
			return;
		if (target == null)
			return;
		
		// Vertical speed is dropped after the blend, so the filter tracks only ground-plane
		// motion.
		currentVelocity = Vector3.Lerp(smoothedVelocity, target.root.rigidbody.velocity, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
		currentVelocity.y = 0;
		smoothedVelocity = currentVelocity;
		
		// While paused, the velocity is still filtered, but the camera is not moved.
		if (Time.timeScale == 0)
			return;
		
		if (roadCamera)
		{
			// On entering road mode from a view mount, target goes back to the current car so
			// LookAt aims at the car.
			if (wasOnRoadMode)
			{
				if (target == cameraPositions[currentTargetIndex, currentView].transform)
				{
					target = IRDSStatistics.GetCurrentCar().transform;
				}
				wasOnRoadMode = false;
			}
			// Distance 40 with zoomingDistance 100 gives zoom 0.6 and FOV 5+0.6*20 = 17; at 100 or
			// more the FOV is 5, and at 0 it is 25.
			float zoom = 1.0f - Mathf.Clamp01(target.InverseTransformPoint(camera.transform.position).magnitude / zoomingDistance);
			camera.fieldOfView = Mathf.Lerp(zoomFactorMin, zoomFactorMax, zoom);
			// The camera is moved only when the nearest road point changes; otherwise it stays in
			// place and just turns toward the target.
			if (roadCamPoints != null)
				NavigateToRoadpoints();
			transform.LookAt(target);
			return;
		}
		
		// On the first orbit frame after road mode or the intro, target is set to the current
		// view's mount; wasOnRoadMode makes this happen once per switch.
		if (!wasOnRoadMode && !initialView && cameraPositions.Length > 0)
		{
			if (target != cameraPositions[currentTargetIndex, currentView].transform)
			{
				target = cameraPositions[currentTargetIndex, currentView].transform;
			}
			wasOnRoadMode = true;
		}
		
		// A non-zero distanceSides selects side placement; zero distance with zero sides selects
		// the fixed-mount branch.
		bool useSides = distanceSides.sqrMagnitude != 0;
		
		if (distance != 0 || useSides)
		{
			if (!overrideFieldOfView && !initialView && cameraPositions.Length > 0)
			{
				// FOV moves 5% per frame toward a speed-scaled point between the view's bounds;
				// speed 35 with multiplier 1 gives 0.5, the midpoint.
				float speedFactor = Mathf.Clamp01(target.root.rigidbody.velocity.magnitude * cameraPositions[currentTargetIndex, currentView].fieldOfViewChangeSpeedMultiplier / 70f);
				camera.fieldOfView += (Mathf.Lerp(cameraPositions[currentTargetIndex, currentView].minFieldOfView, cameraPositions[currentTargetIndex, currentView].maxFieldOfView, speedFactor) - camera.fieldOfView) * 0.05f;
			}
			
			float wantedRotationAngle = target.eulerAngles.y;
			bool rotationFromWaypoints = false;
			// Waypoint heading replaces the target's own yaw, itself damped against lastRotation
			// so the camera does not snap on waypoint changes. Pit-lane cars use the separate
			// pitWaypoints list.
			if (IRDSStatistics.GetCurrentCar() != null && cameraPositions[currentTargetIndex, currentView].getRotationFromWaypoints)
			{
				rotationFromWaypoints = true;
				if (IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().onPits)
				{
					wantedRotationAngle = Mathf.LerpAngle(lastRotation, IRDSWPManager.pitWaypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
				}
				else
				{
					wantedRotationAngle = Mathf.LerpAngle(lastRotation, IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().waypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
				}
				lastRotation = wantedRotationAngle;
			}
			
			// Yaw is damped only in behind mode; side mode keeps the current yaw, and LookAt sets
			// the final direction.
			float currentRotationAngle = transform.eulerAngles.y;
			if (!overrideRotation && !useSides)
			{
				currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
			}
			Quaternion currentRotation = Quaternion.Euler(0, externalRotation.y + currentRotationAngle, 0);
			
			// XZ is set rigidly at distance behind along the damped yaw, then y is replaced by the
			// damped height; for a target at the origin with yaw 0 and distance 4, that is
			// (0,0,-4) easing up toward y = 1.
			if (!overridePosition && !useSides)
			{
				float wantedHeight = target.position.y + height;
				float currentHeight = transform.position.y;
				currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime * currentDampingSpeedMultiplier);
				transform.position = target.position;
				transform.position -= currentRotation * (Vector3.forward * distance);
				Vector3 newPosition = transform.position;
				newPosition.y = currentHeight;
				transform.position = newPosition;
			}
			
			if (useSides)
			{
				float wantedSideHeight = target.position.y + distanceSides.y;
				float currentSideHeight = transform.position.y;
				currentSideHeight = Mathf.Lerp(currentSideHeight, wantedSideHeight, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);
				// The target briefly takes the waypoint's angles so the side offset follows the
				// track heading; they are restored before LookAt and the collision test read them.
				Vector3 savedAngles = target.eulerAngles;
				if (rotationFromWaypoints)
				{
					if (IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().onPits)
					{
						target.eulerAngles = IRDSWPManager.pitWaypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles;
					}
					else
					{
						target.eulerAngles = IRDSStatistics.GetCurrentCar().GetNavigateTWaypoints().waypoints[IRDSStatistics.GetCurrentCar().GetCurrentWaypointS()].eulerAngles;
					}
				}
				// The offset eases in the target's local space, then its height is overwritten by
				// the separately damped side height.
				Vector3 localPosition = target.InverseTransformPoint(transform.position);
				localPosition = Vector3.Lerp(localPosition, distanceSides, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);
				transform.position = target.TransformPoint(localPosition);
				Vector3 sidePosition = transform.position;
				sidePosition.y = currentSideHeight;
				transform.position = sidePosition;
				if (rotationFromWaypoints)
				{
					target.eulerAngles = savedAngles;
				}
			}
			
			if (!overrideLookAt)
			{
				transform.LookAt(target);
			}
			transform.localEulerAngles += new Vector3(externalRotation.x, 0, externalRotation.z);
			
			if (!overrideCollisionCorrection)
			{
				// Subtracting (0,-height,0) starts the line height units above the target.
				Vector3 lineStart = target.position - new Vector3(0, -height, 0);
				RaycastHit hit;
				// Hits on the target itself are ignored, so only scenery on obstructionLayers
				// counts.
				if (Physics.Linecast(lineStart, transform.position, out hit, obstructionLayers) && hit.transform != target)
				{
					count += Time.deltaTime;
					// The pull-in starts after more than 0.01 s of blockage, placing the camera
					// 0.28 units short of the hit, along the yaw, and raised by height.
					if (count > 0.01f)
					{
						float hitDistance = Vector3.Distance(lineStart, hit.point) - 0.28f;
						transform.position = target.position - (currentRotation * Vector3.forward * hitDistance + new Vector3(0, -height, 0));
					}
				}
				else
				{
					count = 0;
				}
			}
		}
		else
		{
			// Zero-distance views copy the mount's field of view, position and rotation directly.
			if (!overrideFieldOfView)
			{
				camera.fieldOfView = cameraPositions[currentTargetIndex, currentView].fieldOfView;
			}
			if (!overridePosition)
			{
				transform.position = cameraPositions[currentTargetIndex, currentView].transform.position;
			}
			if (!overrideRotation)
			{
				transform.rotation = cameraPositions[currentTargetIndex, currentView].transform.rotation;
			}
		}
	}
	
	// Target selection -------------------------------------------------------------------------------------------------
	public void changeTarget()
	{
		// Moves on one car, wrapping from the last to 0; if that car lacks the current view slot,
		// changeView picks its next filled slot first.
		if (allTargets.Count > 0)
		{
			if (currentTargetIndex < allTargets.Count - 1)
				currentTargetIndex++;
			else
				currentTargetIndex = 0;
			
			if (!cameraPositions[currentTargetIndex, currentView])
			{
				changeView();
			}
			// distanceSides and sidesDamping are refreshed only when changeView runs, so here they
			// keep their earlier values.
			height = cameraPositions[currentTargetIndex, currentView].A;
			heightDamping = cameraPositions[currentTargetIndex, currentView].a;
			distance = cameraPositions[currentTargetIndex, currentView].b;
			rotationDamping = cameraPositions[currentTargetIndex, currentView].B;
			IRDSStatistics.SetCurrentCar(allTargets[currentTargetIndex].GetComponent<IRDSCarControllerAI>());
			// In road mode the target is the car body, which LookAt follows.
			if (!roadCamera)
			{
				target = cameraPositions[currentTargetIndex, currentView].transform;
			}
			else
			{
				target = IRDSStatistics.GetCurrentCar().transform;
			}
		}
	}
	
	public void ChangeToPlayerCar()
	{
		if (allTargets.Count > 0)
		{
			// The search starts at the car after the current one and makes Count steps, so the
			// current car is checked last; with no piloted car the index ends where it began and
			// nothing else changes.
			for (int tries = 0; tries < allTargets.Count; tries++)
			{
				if (currentTargetIndex < allTargets.Count - 1)
					currentTargetIndex++;
				else
					currentTargetIndex = 0;
				
				if (allTargets[currentTargetIndex].GetCarPilot())
				{
					if (!cameraPositions[currentTargetIndex, currentView])
					{
						changeView();
					}
					height = cameraPositions[currentTargetIndex, currentView].A;
					heightDamping = cameraPositions[currentTargetIndex, currentView].a;
					distance = cameraPositions[currentTargetIndex, currentView].b;
					rotationDamping = cameraPositions[currentTargetIndex, currentView].B;
					IRDSStatistics.SetCurrentCar(allTargets[currentTargetIndex].GetComponent<IRDSCarControllerAI>());
					if (!roadCamera)
					{
						target = cameraPositions[currentTargetIndex, currentView].transform;
					}
					else
					{
						target = IRDSStatistics.GetCurrentCar().transform;
					}
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Same forward search, matching the instance ID of the IRDSCarControllInput component; with no
	/// match nothing changes.
	/// </summary>
	public void changeTarget(int instanceID)
	{
		if (allTargets.Count > 0)
		{
			for (int tries = 0; tries < allTargets.Count; tries++)
			{
				if (currentTargetIndex < allTargets.Count - 1)
					currentTargetIndex++;
				else
					currentTargetIndex = 0;
				
				if (allTargets[currentTargetIndex].GetInstanceID() == instanceID)
				{
					if (!cameraPositions[currentTargetIndex, currentView])
					{
						changeView();
					}
					height = cameraPositions[currentTargetIndex, currentView].A;
					heightDamping = cameraPositions[currentTargetIndex, currentView].a;
					distance = cameraPositions[currentTargetIndex, currentView].b;
					rotationDamping = cameraPositions[currentTargetIndex, currentView].B;
					IRDSStatistics.SetCurrentCar(allTargets[currentTargetIndex].GetComponent<IRDSCarControllerAI>());
					if (!roadCamera)
					{
						target = cameraPositions[currentTargetIndex, currentView].transform;
					}
					else
					{
						target = IRDSStatistics.GetCurrentCar().transform;
					}
					return;
				}
			}
		}
	}
	
	public void changeTargetbyPosition()
	{
		if (allTargets.Count > 0)
		{
			IRDSStatistics statistics = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
			// The value from GetCurrentCarPosition is used directly as an index into GetAllDrivers
			// and wraps to 0 past the end; with 5 drivers and a value of 3, index 3 is chosen.
			int position = statistics.GetCurrentCarPosition();
			if (position > statistics.GetAllDrivers().Length - 1)
			{
				position = 0;
			}
			changeTarget(statistics.GetAllDrivers()[position].GetCarInputs().GetInstanceID());
		}
	}
	
	public void changeTargetbyPositionBackwards()
	{
		if (allTargets.Count > 0)
		{
			IRDSStatistics statistics = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
			// The index is two below the forward method's; a value of 3 gives index 1, and
			// anything under 0 wraps to the last driver.
			int position = statistics.GetCurrentCarPosition() - 2;
			if (position < 0)
			{
				position = statistics.GetAllDrivers().Length - 1;
			}
			changeTarget(statistics.GetAllDrivers()[position].GetCarInputs().GetInstanceID());
		}
	}
	
	// Road camera points -----------------------------------------------------------------------------------------------
	void getRoadPoints()
	{
		if (GameObject.Find("RoadCamera_Pos"))
		{
			// GetComponentsInChildren also returns the parent's own Transform first, so copying
			// starts at 1; without the object, roadCamPoints stays null and road mode only zooms
			// and aims.
			Transform[] points = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>();
			roadCamPoints = new List<Transform>();
			for (int p = 1; p < points.Length; p++)
			{
				roadCamPoints.Add(points[p]);
			}
		}
	}
	
	void NavigateToRoadpoints()
	{
		float pointDistance = 0;
		float closestDistance = float.MaxValue;
		for (int p = 0; p < roadCamPoints.Count; p++)
		{
			// Distance is measured in the target's local space, and on a tie the earlier point is
			// kept.
			pointDistance = target.InverseTransformPoint(roadCamPoints[p].position).magnitude;
			if (pointDistance < closestDistance)
			{
				closestDistance = pointDistance;
				currentWaypoint = p;
			}
		}
		if (lastCamPoint != currentWaypoint)
		{
			transform.position = roadCamPoints[currentWaypoint].position;
		}
		lastCamPoint = currentWaypoint;
	}
	
	// Initial race view ------------------------------------------------------------------------------------------------
	public void initialRaceView()
	{
		// Any key ends the fly-through; the countdown start startTimerTime is set at the same moment.
		if (Input.anyKey)
		{
			initialView = false;
			lastDelayTime = Time.time;
			IRDSStatistics.startTimerTime = Time.time;
		}
		
		// Each step, once the helper is within 15 units of the current waypoint, its velocity is
		// re-aimed at that waypoint and the index moves on, wrapping to 0 so the fly-through loops
		// until a key is pressed.
		if (IRDSWPManager.waypointsS != null)
		{
			sInitialView = IRDSWPManager.waypointsS[currentWaypoint].InverseTransformPoint(target.position);
			if (sInitialView.magnitude <= 15f)
			{
				// Vector3.Slerp clamps t; at distance 10 and a 0.02 step, t = 100/10*0.02 = 0.2,
				// and the result is scaled by initialViewSpeed.
				resultInitialView = Vector3.Slerp(zeroOffset, target.InverseTransformPoint(IRDSWPManager.waypointsS[currentWaypoint].position), 100f / sInitialView.magnitude * Time.deltaTime) * initialViewSpeed;
				// The velocity is built in the helper's local axes, with an extra upward part of
				// initialViewSpeed/5.
				target.rigidbody.velocity = target.TransformDirection(new Vector3(resultInitialView.x, resultInitialView.y + initialViewSpeed / 5f, resultInitialView.z));
				target.LookAt(IRDSWPManager.waypointsS[currentWaypoint].position);
				currentWaypoint++;
				if (currentWaypoint >= IRDSWPManager.waypointsS.Count)
				{
					currentWaypoint = 0;
				}
			}
		}
		else
		{
			// With no waypoint list the intro ends on the first step.
			initialView = false;
		}
	}
	
	// Views ------------------------------------------------------------------------------------------------------------
	public Transform changeView()
	{
		if (allTargets.Count > 0)
		{
			// Road mode keeps the view unchanged and returns the current target.
			if (roadCamera)
			{
				return target;
			}
			
			// Cycles through view slots, skipping empty ones, once round at most; a car with no
			// views at all keeps the current target.
			int tries = 0;
			do
			{
				if (currentView < cameraPositions.GetLength(1) - 1)
					currentView++;
				else
					currentView = 0;
			}
			while (!cameraPositions[currentTargetIndex, currentView] && ++tries < cameraPositions.GetLength(1));
			// Every slot is empty for this car, so nothing is changed.
			if (!cameraPositions[currentTargetIndex, currentView])
				return target;
			
			// Exterior views orbit the car body itself, while the others follow their mount
			// transform.
			if (cameraPositions[currentTargetIndex, currentView].name == "ExteriorViewFar" || cameraPositions[currentTargetIndex, currentView].name == "ExteriorViewNear")
			{
				target = allTargets[currentTargetIndex].transform;
			}
			else
			{
				target = cameraPositions[currentTargetIndex, currentView].transform;
			}
			height = cameraPositions[currentTargetIndex, currentView].A;
			heightDamping = cameraPositions[currentTargetIndex, currentView].a;
			distance = cameraPositions[currentTargetIndex, currentView].b;
			rotationDamping = cameraPositions[currentTargetIndex, currentView].B;
			distanceSides = cameraPositions[currentTargetIndex, currentView].distanceSides;
			sidesDamping = cameraPositions[currentTargetIndex, currentView].sidesDamping;
			camera.fieldOfView = cameraPositions[currentTargetIndex, currentView].fieldOfView;
		}
		return target;
	}
	
	public Transform changeView(string preferred)
	{
		if (allTargets.Count > 0)
		{
			if (roadCamera)
			{
				return target;
			}
			
			currentView = 0;
			int viewIndex = 0;
			// Views come back in the same GetComponentsInChildren order that initializeViews used,
			// so viewIndex matches a grid column; the last name match wins, and with no match view
			// 0 is used.
			IRDSCameraPosition[] views = allTargets[currentTargetIndex].transform.GetComponentsInChildren<IRDSCameraPosition>();
			foreach (IRDSCameraPosition view in views)
			{
				if (view.transform.name == preferred)
				{
					currentView = viewIndex;
				}
				viewIndex++;
			}
			
			height = cameraPositions[currentTargetIndex, currentView].A;
			heightDamping = cameraPositions[currentTargetIndex, currentView].a;
			distance = cameraPositions[currentTargetIndex, currentView].b;
			rotationDamping = cameraPositions[currentTargetIndex, currentView].B;
			distanceSides = cameraPositions[currentTargetIndex, currentView].distanceSides;
			sidesDamping = cameraPositions[currentTargetIndex, currentView].sidesDamping;
			
			if (cameraPositions[currentTargetIndex, currentView].name == "ExteriorViewFar" || cameraPositions[currentTargetIndex, currentView].name == "ExteriorViewNear")
			{
				return target = allTargets[currentTargetIndex].transform;
			}
			return target = cameraPositions[currentTargetIndex, currentView].transform;
		}
		return target;
	}
	
	/// <summary>
	/// Rebuilds the whole grid from allTargets, so currentView may afterwards point to a null slot;
	/// with no cars the grid is 0 by 0, which LateUpdate checks through Length.
	/// </summary>
	void initializeViews()
	{
		int maxViews = 0;
		foreach (IRDSCarControllInput car in allTargets)
		{
			int views = car.transform.GetComponentsInChildren<IRDSCameraPosition>().Length;
			if (views > maxViews)
			{
				maxViews = views;
			}
		}
		
		cameraPositions = new IRDSCameraPosition[allTargets.Count, maxViews];
		int carIndex = 0;
		foreach (IRDSCarControllInput car in allTargets)
		{
			int viewIndex = 0;
			IRDSCameraPosition[] views = car.transform.GetComponentsInChildren<IRDSCameraPosition>();
			foreach (IRDSCameraPosition view in views)
			{
				cameraPositions[carIndex, viewIndex] = view;
				viewIndex++;
			}
			carIndex++;
		}
	}
}
