/*
 * Moves an orthographic camera over the ground. While GameOrganizer.isPanAndZoom is set, one
 * finger drags and two fingers pinch-zoom; otherwise the size eases toward a target set by zoomIn
 * or zoomOut. Each Update sets a target xVal/zVal and clamps it to a TBoundary, narrowed by how
 * much of panArea the screen corners see. It then SmoothDamps the real position toward that
 * target.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {

	public GameObject game;

	private GameOrganizer gameOrg;

	private GilliPlayer gilliPlayerControl;

	public float zoomSpeed=0.5f;
	public float minimumZoom=10f, maximumZoom=100f;
	private float xVelocity = 0f;
	private float zVelocity = 0f;
	private float smoothTime = 0.1f;

	/// <summary>
	/// Smoothed position applied to the transform; xVal/zVal hold the target it chases.
	/// </summary>
	private float xSmooth = 0, zSmooth = 0;
	private float xVal = 0, zVal = 0;

	private float limitXMin, limitXMax, limitZMin, limitZMax;

	public GameObject panArea;
	private float pushInVal = 0.01f;

	private TBoundary tBoundary;

	private float initialOrthographicSize = 1f, lastCapturedOrthoSize = 1f;
	private float variationInZPos=-190f;

	private Vector3 LLPoint, MCPoint, TRPoint;
	private Vector2 initialTouchPosition;
	private Vector3 initialCameraPosition;
	private Vector3 delta;
	private Vector3 cameraScreenCoords, initialMidPointScreen;
	private Vector3 initialMousePos;
	private bool drag = false;
	private bool zoom = false;
	private Vector2 initialTouch0Position, initialTouch1Position;
	private float initYPos=0;

	/// <summary>
	/// Set when a pinch leaves the zoom range, so the next touch frame re-captures start positions.
	/// </summary>
	private bool reInit = false;

	private float autoZoomOutTime=0.8f, autoZoomInTime=0.5f;
	private string autoZoomOperation = string.Empty;
	private Vector3 autoZoomFocusPoint = Vector3.zero;

	private bool isTouchDown = false;
	/// <summary>
	/// Auto-zoom target size; pan mode overwrites it every frame, so zoomIn/zoomOut act only
	/// outside pan mode.
	/// </summary>
	private float lerpOrthoSize = 0f;
	private float autoZoomVelocity = 0f;
	private Camera copyCamera;

	// Use this for initialization
	void Start () {
		gameOrg = game.GetComponent<GameOrganizer> ();
		copyCamera = GameObject.Find ("CopyCamera").camera;
		gilliPlayerControl = GameObject.Find ("Player").GetComponent<GilliPlayer>();

		float groundW = gameOrg.ground.transform.localScale.x / 2f;
		float groundH = gameOrg.ground.transform.localScale.z / 2f;

		// Example: ground x scale 200 gives half-width 100, narrowed to 82, so x limits are
		// -82..82.
		groundW *= 0.82f;
		groundH *= 1.15f;

		limitXMax = groundW;
		limitXMin = -limitXMax;

		limitZMax = groundH;
		limitZMin = -limitZMax + 20f;

		tBoundary = new TBoundary (limitXMin, limitXMax, limitZMin, limitZMax);

		LLPoint = Vector3.zero;
		MCPoint = new Vector3(Screen.width/2f, Screen.height/2f, 0f);
		TRPoint = new Vector3(Screen.width, Screen.height, 0f);

		xVal = transform.localPosition.x;
		zVal = transform.localPosition.z;
		
		xSmooth = xVal;
		zSmooth = zVal;

		initYPos = this.camera.transform.localPosition.y;
		lerpOrthoSize = this.camera.orthographicSize;
	}

	public void SetDragZoomFalse()
	{
		drag=zoom=false;
	}

	// Update is called once per frame
	void Update () {

		bool isDebug = false;

		if (gameOrg.isPanAndZoom) {

			if(!isDebug){
			if(Input.touchCount == 1)	
			{
				zoom = false;
				Touch touch0 = Input.GetTouch(0);
				if(IsTouching(touch0) || reInit)
				{
					if(!drag || reInit)
					{
						// The first frame of a drag, or the first after a reset, records the
						// starting finger and camera positions that later frames measure against.
						initialTouchPosition = touch0.position;
						initialCameraPosition = transform.position;
						drag = true;
						reInit = false;
					}
					else
					{
						// Its y component drives z; subtracting the offset makes the ground follow
						// the finger.
						Vector2 delta = camera.ScreenToWorldPoint (touch0.position) - camera.ScreenToWorldPoint (initialTouchPosition);
						xVal = (initialCameraPosition.x - delta.x);
						zVal = (initialCameraPosition.z - delta.y);
					}
				}
				if(!IsTouching(touch0))
				drag=false;
			}
			else drag=false;

			if(Input.touchCount == 2)
			{
				drag = false;
				
				Touch touch0 = Input.GetTouch(0);
				Touch touch1 = Input.GetTouch(1);

				if(!zoom || reInit)
				{
					initialTouch0Position = touch0.position;
					initialTouch1Position = touch1.position;
					initialCameraPosition = transform.position;
					initialOrthographicSize = camera.orthographicSize;
					initialMidPointScreen = (touch0.position + touch1.position)/2;
					zoom = true;
					reInit = false;
				}
				else
				{
					// Restoring the gesture-start position and size makes the ScreenToWorldPoint
					// calls below measure against the starting view.
					transform.position = initialCameraPosition;
					float oldSize = camera.orthographicSize;
					camera.orthographicSize = initialOrthographicSize;
					float scale = GetScaleFactor(touch0.position, touch1.position, initialTouch0Position, initialTouch1Position);
					
					Vector2 midPoint = (touch0.position + touch1.position)/2;
					
					Vector3 initialMain = camera.ScreenToWorldPoint(initialMidPointScreen);
					
					// Example: fingers 100px apart at start and 200px now give scale 2, so size 40
					// becomes 20.
					float newSize = initialOrthographicSize / scale;

					// Out of range: keep the previous size and restart the gesture from the
					// current fingers.
					if(newSize > maximumZoom || newSize < minimumZoom)
					{
						reInit = true;
						camera.orthographicSize = oldSize;
					}
					else
					{
						camera.orthographicSize = initialOrthographicSize / scale;
						
						Vector3 endMain = camera.ScreenToWorldPoint(initialMidPointScreen);
						
						// delta1 is the starting midpoint's world drift caused by the size change,
						// and delta2 is the midpoint's own movement; subtracting their difference
						// keeps the pinched point under the fingers while panning.
						Vector2 delta1 = initialMain - endMain;
						Vector2 delta2 = camera.ScreenToWorldPoint(midPoint) - camera.ScreenToWorldPoint(initialMidPointScreen);
						
						xVal = initialCameraPosition.x;
						zVal = initialCameraPosition.z;

						xVal -= (delta2.x - delta1.x);
						zVal -= (delta2.y - delta1.y);
					}
					lerpOrthoSize = camera.orthographicSize;
					tBoundary.resetBoundaries();

				}
			}
			else
			zoom = false;
			}


		} else if(!gilliPlayerControl.isPaused){
			// Zooming out eases over 0.8 s, anything else over 0.5 s; nothing changes while the
			// player is paused.
			camera.orthographicSize = Mathf.SmoothDamp(camera.orthographicSize, lerpOrthoSize , ref autoZoomVelocity, autoZoomOperation == "out"?autoZoomOutTime:autoZoomInTime);

			if(autoZoomOperation == "in")
			FocusPoint(autoZoomFocusPoint);
		}

		if (gameOrg.isPanAndZoom) {
			camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, minimumZoom, maximumZoom);
		}
		if(gameOrg.isPanAndZoom)
		lerpOrthoSize = camera.orthographicSize;



		// Corner rays onto panArea measure the visible ground; a miss on either sends the target
		// back to the origin and leaves the bounds as they were.
		Ray r1 = camera.ScreenPointToRay(LLPoint);
		RaycastHit r1hit;
		r1hit = new RaycastHit();
		bool hitWall = false;
		if(!panArea.collider.Raycast(r1, out r1hit, camera.farClipPlane))
		hitWall = true;


		Ray r2 = camera.ScreenPointToRay(TRPoint);
		RaycastHit r2hit;
		r2hit = new RaycastHit();

		if(!panArea.collider.Raycast(r2, out r2hit, camera.farClipPlane))
		hitWall = true;


		if(hitWall)
		{
			xVal = 0f;
			zVal = 0f;
		} else {

			float halfWidth = Mathf.Abs(r1hit.point.x - r2hit.point.x) / 2f;
			float halfHeight = Mathf.Abs(r1hit.point.z - r2hit.point.z) / 2f;
			float midZ = (r1hit.point.z + r2hit.point.z) / 2f; 

			// Limits shrink by half the visible extent so the view's edge stops at the limit:
			// limitXMax 82 and a visible half-width of 30 give XMax 52.
			tBoundary.XMax = limitXMax - halfWidth;
			tBoundary.XMin = limitXMin + halfWidth;

			tBoundary.ZMax = limitZMax - halfHeight + variationInZPos;
			tBoundary.ZMin = limitZMin + halfHeight + variationInZPos;

			lastCapturedOrthoSize = camera.orthographicSize;
		}

		if(xVal > tBoundary.XMax)  xVal = tBoundary.XMax;
		if(xVal < tBoundary.XMin)  xVal = tBoundary.XMin;
		if(zVal > tBoundary.ZMax)  zVal = tBoundary.ZMax;
		if(zVal < tBoundary.ZMin)  zVal = tBoundary.ZMin;

		xSmooth = Mathf.SmoothDamp (xSmooth, xVal, ref xVelocity, smoothTime);
		zSmooth = Mathf.SmoothDamp (zSmooth, zVal, ref zVelocity, smoothTime);

		try{
			string strX = xSmooth.ToString();
			string strZ = zSmooth.ToString();
			double response = 0;
			// Position is written only when both smoothed values print and parse as numbers and x
			// is not NaN.
			if(strX != "NaN" && double.TryParse(strX, out response) && double.TryParse(strZ, out response))
			{
				transform.localPosition = new Vector3 (xSmooth, initYPos, zSmooth);
			}
		}catch{}
		copyCamera.orthographicSize = camera.orthographicSize;
	}

	/// <summary>
	/// Restores the limits captured in Start until the next successful corner raycast narrows them
	/// again.
	/// </summary>
	public void resetBoundaries()
	{
		tBoundary.resetBoundaries ();
	}

	public void FocusPoint(Vector3 point)
	{
		// Shifts the target so the world point under the screen centre lands on point, relative to
		// the smoothed position; a missed ray changes nothing. Example: a centre hit at x 10 and a
		// point at x 4 give xVal = xSmooth - 6.
		Ray r1 = camera.ScreenPointToRay(MCPoint);
		RaycastHit r1hit;
		r1hit = new RaycastHit();
		
		if(panArea.collider.Raycast(r1, out r1hit, camera.farClipPlane))
		{

			float xdif = r1hit.point.x - point.x;
			float zdif = r1hit.point.z - point.z;
			
			xVal = xSmooth - xdif;
			zVal = zSmooth - zdif;
		}
	}

	public void zoomOut()
	{
		lerpOrthoSize = 60f;
		autoZoomOperation = "out";
	}

	public void zoomIn(Vector3 focusPoint)
	{
		autoZoomFocusPoint = focusPoint;
		lerpOrthoSize = 10f;
		autoZoomOperation = "in";
	}

	void ZoomToPoint(float cameraOldSize, float scale, Vector3 screenCoords)
	{
		Vector3 oldWorldCoords = camera.ScreenToWorldPoint(screenCoords);
		camera.orthographicSize = cameraOldSize / scale;
		Vector3 newWorldCoords = camera.ScreenToWorldPoint(screenCoords);
		Vector3 delta = newWorldCoords - oldWorldCoords;
		
		xVal -= delta.x;
		zVal -= delta.y;
		
		tBoundary.resetBoundaries();
		
		lerpOrthoSize = camera.orthographicSize;
	}

	bool IsTouching(Touch touch)
	{
		// Ended and Canceled phases do not count as touching.
		return (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved);
	}
	
	float GetScaleFactor(Vector2 position1, Vector2 position2, Vector2 oldPosition1, Vector2 oldPosition2)
	{
		float zoomDistance = Vector2.Distance(position1,position2);
		float prevZoomDistance = Vector2.Distance(oldPosition1, oldPosition2);
		// A zero distance returns 1, so the size stays unchanged.
		if(prevZoomDistance == 0 || zoomDistance == 0)
			return 1;
		else
			return zoomDistance / prevZoomDistance;
	}


}
