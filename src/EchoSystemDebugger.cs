/*
 * Lets a user inspect boid systems while the game runs. It keeps one BoidSystem and one of its
 * boids as the active selection, and changes them with the arrow keys, the right mouse button, GUI
 * buttons or a click on a fish. Each change removes the old boid's trail, sets activeBoid, adds a
 * trail to the new boid and calls refreshCameras so the main camera's orbit or look-at component
 * follows it. OnDrawGizmos draws radius spheres and velocity lines from the active system's
 * settings. OnGUI prints a text overlay of the selected boid and, when debugPage isn't -1, control
 * buttons. Start fills echoSystem, mainCamTransform and defaultTimeScale, which the other methods
 * read.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EchoSystemDebugger:MonoBehaviour{

/// <summary>
/// When true, Start replaces echoSystemScripts with every BoidSystem found in the scene, so a list
/// set in the inspector is dropped.
/// </summary>
public bool autoFindEchosystems = true;
public BoidSystem[] echoSystemScripts ;


 /// <summary>
 /// Gates the gizmos and the overlay. Start sets it when the first system has boids, and
 /// ChangeEchoSystem sets it from whether the chosen system's GameObject is active.
 /// </summary>
 bool echoSystemAvaible  = false;

public BoidType activeBoid ;
 public  int activeEchoSystemNo= 0;
/// <summary>
/// While this is -1, OnGUI returns after the overlay and draws no buttons; nothing in this class
/// changes it.
/// </summary>
int debugPage = -1;

public bool drawGizmo = false;
public bool drawActiveGizmo = true;

private BoidSystem echoSystem;

bool boidsOk = false;
 private int debugPageOffsetY = -1;


private Transform mainCamTransform;
/// <summary>
/// Camera mode read by refreshCameras: 0 restores the saved position, 1 orbits the active boid and
/// 2 looks at it. The Cam button cycles 0, 1, 2, 0.
/// </summary>
public int mainCamType = 0;
public float debugCameraDistance = 20;
public bool pause = false;
 /// <summary>
 /// Captured in Start, so the speed button always scales from the starting time scale and repeated
 /// presses don't compound.
 /// </summary>
 private float defaultTimeScale = 0;
/// <summary>
/// Speed in tenths of defaultTimeScale. Each press adds 2, and a value past 10 wraps to 0, which
/// pauses. From 10 a press gives 12, then 0 and timeScale 0; the next press gives 2 and timeScale
/// default*0.2.
/// </summary>
public float simulationTimeScale = 10;

private Vector3 mainCameraDefaultPosition ;



public bool showOverlayBoidInfo = false;
public bool showActiveOverlayBoidInfo = true;
/// <summary>
/// When true, the overlay follows the boid's screen position; otherwise it sits at a fixed spot 50
/// pixels from the top, starting at the screen centre.
/// </summary>
public bool overlayInfoOnBoid = false;

public bool showPathHistory = true;
public bool showCollisionDetectionSystem = false;

public Color targetColor = Color.green;
public Color fleeColor = Color.red;
public Color separationColor = Color.magenta;
public Color cohesionColor = Color.white;
public Color alignColor = Color.cyan;
public Color wanderColor =Color.blue;
public Color visualRangeColor =Color.yellow;
public Color pathColor = new Color(0.5f,0,1);
public Color collisionColor = new Color(1,0.5f,0);



// debug
 Graph myGraph ;
private Graph myGraph2 ;



	/// <summary>
	/// Runs one second after Start and resets the selection to the first boid of the first system,
	/// when it has one.
	/// This overrides any pick made with the mouse or keys during that second.
	/// </summary>
	public virtual IEnumerator Init () {
			yield return new WaitForSeconds (1);
			// Same guard as Start, so an empty array or a first system with no boids leaves the
			// selection unchanged.
			if (echoSystemScripts.Length > 0 && echoSystemScripts[0].boid.Count > 0)
				activeBoid = echoSystemScripts [0].boid [0];
	}


	public virtual void Start () {

		if(autoFindEchosystems)
		 echoSystemScripts =  FindObjectsOfType(typeof(BoidSystem)) as BoidSystem[];

		// Only the first system is checked. If it has no boids, echoSystem stays unset and gizmos
		// and the overlay stay off until ChangeEchoSystem picks a system.
		if(echoSystemScripts.Length > 0 && echoSystemScripts[0].boid.Count >0)
		{
			echoSystemAvaible = true;
			activeBoid = echoSystemScripts [0].boid [0];
		}
			else echoSystemAvaible =false;

			 if (echoSystemAvaible)
				 echoSystem = echoSystemScripts[0];

			 // The camera transform is cached once. Without a main camera, refreshCameras returns
			 // early and mode 0 never restores a position.
			 if (Camera.main != null) mainCamTransform = Camera.main.transform;
			if (mainCamTransform != null) mainCameraDefaultPosition = mainCamTransform.position;
			if (echoSystemAvaible) setPathHistoryToActiveBoid (activeBoid, showPathHistory);
		refreshCameras ();
		defaultTimeScale = Time.timeScale;
		// Init selects the first boid again one second later.
		StartCoroutine(Init ());
	}





  /// <summary>
  /// With a true flag, adds or reuses a TrailRenderer on the boid and sets a 10-second, 0.4-wide
  /// trail. With a false flag, destroys the boid's TrailRenderer. Callers pass false for the old
  /// selection before switching, so only the selected boid keeps a trail. The flag goes through
  /// Convert.ToBoolean, so a plain bool works.
  /// </summary>
  public virtual void setPathHistoryToActiveBoid (BoidType _boid , object _showPathHistory) {
		
		
		if(_boid==null)  return;
		Transform boidTransform = _boid.boidTransform;
		
		if (System.Convert.ToBoolean(_showPathHistory)) {
			TrailRenderer trail ;
			// Reusing an existing trail keeps repeated calls from stacking components.
			if (boidTransform.GetComponent(typeof(TrailRenderer))==null) {
				trail = boidTransform.gameObject.AddComponent(typeof(TrailRenderer)) as TrailRenderer;
			}else{
				trail  = boidTransform.gameObject.GetComponent(typeof(TrailRenderer)) as TrailRenderer;
			}	
			trail .time = 10.0f;
			trail .startWidth= 0.4f;
			trail .endWidth= 0.4f;
		} else if (boidTransform != null) {
			Destroy (boidTransform.GetComponent(typeof(TrailRenderer)) as TrailRenderer  );
		}
	}

/// <summary>
/// Right and left step through systems, up and down step through boids, and the right mouse button
/// advances the system. The o key toggles the overlay, d toggles gizmos, and Fire1 selects a
/// clicked fish.
/// </summary>
public virtual void Update() {




	if (Input.GetKeyDown("right"))
	ChangeEchoSystem(1);

	if (Input.GetKeyDown("left") )
	ChangeEchoSystem(-1);


		if (Input.GetKeyDown("up") )
		ChangeBoid(1);

	if (Input.GetMouseButtonUp(1) ) 
		ChangeEchoSystem(1);



		if (Input.GetKeyDown("down") )
		ChangeBoid(-1);


		if(Input.GetKeyDown("o")  )
		showOverlayBoidInfo = !showOverlayBoidInfo;


		if(Input.GetKeyDown("d")  )
		drawGizmo = !drawGizmo;



		if(Input.GetButtonDown ("Fire1") && Camera.main != null) {
						
										Ray aim = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit aimHit=new RaycastHit()  ;
						FishID pickedFish = null;
			// A 0.5-radius sphere cast makes small fish easier to hit than a thin ray. Only the
			// nearest hit is examined, so an object in front hides a fish behind it.
			if(Physics.SphereCast (aim.origin,  0.5f, aim.direction, out aimHit )) {

								Transform clickedObj = aimHit.transform;
								pickedFish = clickedObj.GetComponent(typeof(FishID)) as FishID;
								// Hits without FishID leave the selection alone. echoSystem and
								// activeEchoSystemNo aren't touched here, so gizmos still loop
								// over the current system.
								if(pickedFish!=null) {
									setPathHistoryToActiveBoid (activeBoid, false);
									activeBoid = pickedFish.boid;
									refreshCameras ();
									setPathHistoryToActiveBoid (activeBoid, showPathHistory);
								}


					}

		}
		
	
}



public virtual void OnDrawGizmos () {
	
	
		// Runs over the current system's boids, skipping null entries. When drawActiveGizmo is on,
		// it also skips every boid but the selection.
		if(echoSystemAvaible)
						{
		 	  for(int i=0;i<echoSystem.boid.Count;i++) {
				if(echoSystem.boid[i]!=null && echoSystem.boid[i]. boidTransform !=null ) {
					if ( drawActiveGizmo && activeBoid != echoSystem.boid[i])
					continue;

					
					if (showCollisionDetectionSystem) {
						
						Gizmos.color = collisionColor;
						// Small marker wallAvoidanceRadius units ahead along the boid's forward
						// axis; a radius of 2 puts the dot 2 units in front.
						Gizmos.DrawSphere(echoSystem.boid[i].boidTransform.position+echoSystem.boid[i].boidTransform.forward* echoSystem.wallAvoidanceRadius,0.1f);
						
					}
					
					
					if(drawGizmo) {
												



						Gizmos.color = visualRangeColor;
						Gizmos.DrawWireSphere(echoSystem.boid[i].pos ,echoSystem.visualRange);
						

						Gizmos.color = cohesionColor;
						// The cohesion sphere is centred on the neighbour centre, while separation
						// and alignment are centred on the boid. Each is drawn only when its
						// weight is above zero.
						if (echoSystem.flockingSystem) {

											if ( echoSystem.centerCohesionWeight > 0)
												Gizmos.DrawWireSphere(echoSystem.boid[i].neighboorBoidCenter ,echoSystem.centerCohesionRadius);


											Gizmos.color = separationColor;

											if( echoSystem.seperationWeight>0) 
												Gizmos.DrawWireSphere(echoSystem.boid[i].boidTransform.position ,echoSystem.seperationRadius);



											Gizmos.color = alignColor;


											if( echoSystem.alignmentWeight > 0)
												Gizmos.DrawWireSphere(echoSystem.boid[i].boidTransform.position ,echoSystem.alignmentRadius);
									}



									Gizmos.color = targetColor;
											if(echoSystem.targetSystem) {
												Gizmos.DrawWireSphere(echoSystem.boid[i].closestTargetPosition,echoSystem.targetRadius);
												Gizmos.color = Color.white;
												
												// Inner sphere a third of targetRadius marks the
												// core: a targetRadius of 3 draws radii 3 and 1.
												Gizmos.DrawWireSphere(echoSystem.boid[i].closestTargetPosition,echoSystem.targetRadius/3);
												
											}



										Gizmos.color = fleeColor;
											if( echoSystem.fleeSystem)
												Gizmos.DrawWireSphere(echoSystem.boid[i].pos ,echoSystem.fleeRadius);
								
								
							Gizmos.color = wanderColor;
											if(echoSystem.wanderSystem) {
												Gizmos.DrawWireSphere(echoSystem.boid[i].pos ,echoSystem.wanderRadius);
												Gizmos.DrawWireSphere(echoSystem.boid[i].wanderTargetPos,echoSystem.arriveRadius);
												
											}
								

								Gizmos.color = pathColor;
											if(echoSystem.pathSystem)
												Gizmos.DrawWireSphere(echoSystem.pathHolder.waypoints[echoSystem.boid[i].pathCurrentPointNo].position,echoSystem.arriveRadius);






											// Red shows wanted velocity and green shows actual
											// velocity. Both are normalized to 10 units, so they
											// compare direction regardless of speed.
											Gizmos.color = Color.red;
											Gizmos.DrawLine(echoSystem.boid[i].pos, echoSystem.boid[i].pos + echoSystem.boid[i].wantedVel.normalized * 10);
											
											Gizmos.color = Color.green;
											Gizmos.DrawLine(echoSystem.boid[i].pos, echoSystem.boid[i].pos + echoSystem.boid[i].vel.normalized * 10);
											



									Gizmos.color = Color.red;
											// Pulsing sphere whose radius swings between 0.7 and
											// 1.3 times targetRadius; a targetRadius of 2 gives
											// 1.4 to 2.6.
											Gizmos.DrawWireSphere(echoSystem.boid[i].mainTargetPosition,echoSystem.targetRadius+ Mathf.Sin(Time.time*10)*echoSystem.targetRadius*0.3f);





									}//gizmo show


						}
					}//for all boids
				
					Gizmos.color = Color.yellow;
					
					}//if echoSystemAvaible
					
					}






 /// <summary>
 /// Makes sure the main camera has SmoothCameraOrbit and SmoothLookAt, adding either if it is
 /// missing. It disables both, then enables only the one mainCamType picks and aims it at the
 /// active boid. The targets are set only here, so it must run after every selection change.
 /// </summary>
 public virtual void refreshCameras (){
	if (mainCamTransform == null)
	return;

  	SmoothCameraOrbit orbitCamera = mainCamTransform.GetComponent(typeof(SmoothCameraOrbit)) as SmoothCameraOrbit  ;
	if (orbitCamera == null) {
		orbitCamera = mainCamTransform.gameObject.AddComponent(typeof(SmoothCameraOrbit)) as SmoothCameraOrbit  ;
		// The distance is applied only when the component is newly added, so an existing orbit
		// keeps its own distance.
		orbitCamera.distance = debugCameraDistance;
	}

	SmoothLookAt lookAtCamera = mainCamTransform.GetComponent(typeof(SmoothLookAt)) as SmoothLookAt ;
	if (lookAtCamera ==null)
		lookAtCamera = mainCamTransform.gameObject.AddComponent(typeof(SmoothLookAt)) as SmoothLookAt  ;


	
	// Disabling both first means a mode switch never leaves two camera controllers running.
	if (orbitCamera != null)
		orbitCamera.enabled = false;
	if (lookAtCamera != null)
		lookAtCamera.enabled = false;

	
	// Mode 0 moves the camera once; nothing holds it there afterward.
	if (mainCamType == 0)
		mainCamTransform.position = mainCameraDefaultPosition;

	if (mainCamType == 1) {//defaultCam-----------------------------------
		orbitCamera.enabled = true;
		orbitCamera.target = activeBoid != null ? activeBoid.boidTransform : null;
	}


	if (mainCamType == 2) { //cloud cam-----------------------------------
		lookAtCamera.enabled = true;
		lookAtCamera.target = activeBoid != null ? activeBoid.boidTransform : null;
	}


}


public virtual void showOverlayBoidInfoOnGUI  (){
	if(echoSystemAvaible) {
				if (activeBoid!=null && activeBoid.boidTransform) {

			// This stays 0, so it adds nothing to the label's x position.
			int cameraDistance = 0;
			BoidType boid = activeBoid;

			// Screen points have y measured from the bottom, so the labels use Screen.height -
			// screenPos.y for GUI's top-left origin.
			Vector3 screenPos  = (mainCamTransform.GetComponent(typeof(Camera)) as Camera).WorldToScreenPoint(boid.boidTransform.position);

			string overlayText = "■ "+echoSystem.selfTag +" id:"+boid.id.ToString("0")+"    "+boid.name+ "\n";



			if ( boid.mortal )overlayText += "life:" + boid.life.ToString("0.00") + "/" +boid.lifeTime.ToString("0.00") +"\n";
			if (!boid.alive) overlayText += "died, cause of death:" + boid.causeOfDeath + "\n";

			// A birthDuration of -1 or less hides the birth line.
			if ( boid.birthDuration > -1)
				overlayText += "birth in :" + boid.birthTimer.ToString("0.00") + " / " +boid.birthDuration.ToString("0.00") +"\n";

			overlayText += "vel:" + boid.vel.magnitude.ToString("0.00") +" "  +boid.vel.ToString("0.00")+ "\n";
			
			overlayText += "vel R(" + boid.realVelocity.magnitude.ToString("0.00") +")";

			overlayText += " /" +boid.currentMaxSpeed.ToString("0.00")+ " "  ;


			overlayText += " dTurn:" +boid.deltaTurn.ToString("0.00")+ "\n"  ;

			
			overlayText += "mentalStat: " +  boid.mentalState.ToString() + " "  ;

			overlayText += boid.mentalTimer.ToString("0.00")+ " / "  +boid.currentMentalDuration.ToString("0.00")+ "\n"  ;


			if (boid.eating)
				overlayText += "eating ";

			overlayText += " hunger: " + boid.hunger.ToString("0.00") +" /  " +boid.starvationTime.ToString("0.00")+ "\n "  ;

			if ( boid.mentalState ==  MentalState.targeting && boid.closestTargetTransform != null)
			overlayText += "target: " + boid.closestTargetTransform.name +"\n "  ;

			if (boid.isGrounded )
				overlayText += "ground" +" "  ;
			else overlayText += " air "  ;

			if (boid.arrived )
				overlayText += "arrived" +"\n"  ;
			else overlayText += " - " +"\n"  ;

			if (boid.useNavMesh )
				overlayText += "navPoints " + boid.navPath.corners.Length +"\n"  ;

						overlayText += boid.flirtType.ToString()+ "\n"  ;
						
						// The else belongs to the inner if: "-" is added only when detection is on
						// and there is no alert, and nothing is added when detection is off.
						if (boid.collisionDetection)
								if (boid.collisionAlert)
										overlayText += "CollisionAlert! ";
								else overlayText += "-";

			// Each force is listed only when its magnitude is nonzero, so the text grows and
			// shrinks with the active behaviours.
			if (boid.targetForce.magnitude > 0)
				overlayText += "targetForce: " + boid.targetForce.magnitude.ToString("0.00") + "\n";

			if (boid.wanderForce.magnitude > 0)
				overlayText += "wanderForce: " + boid.wanderForce.magnitude.ToString("0.00") + "\n";


			if (boid.restForce.magnitude > 0)
				overlayText += "restForce: " + boid.restForce.magnitude.ToString("0.00") + "\n";


			if (boid.seekForce.magnitude > 0)
				overlayText += "seekForce: " + boid.seekForce.magnitude.ToString("0.00") + "\n";

			if (boid.seperationForce.magnitude > 0)
				overlayText += "seperationForce: " + boid.seperationForce.magnitude.ToString("0.00") + "\n";

			if (boid.cohesionForce.magnitude > 0)
				overlayText += "cohesionForce: " + boid.cohesionForce.magnitude.ToString("0.00") + "\n";

			if (boid.alignmentForce.magnitude > 0)
				overlayText += "alignmentForce: " + boid.alignmentForce.magnitude.ToString("0.00") + "\n";

			if (boid.wallAvoidanceForce.magnitude > 0)
				overlayText += "wallAvoidanceForce: " + boid.wallAvoidanceForce.magnitude.ToString("0.00") + "\n";

			if (boid.boundaryCheckForce.magnitude > 0)
				overlayText += "boundaryCheckForce: " + boid.boundaryCheckForce.magnitude.ToString("0.00") + "\n";

			if (boid.externalForce.magnitude > 0)
				overlayText += "externalForce: " + boid.externalForce.magnitude.ToString("0.00") + "\n";


			if (overlayInfoOnBoid) {
				// Four black copies shifted one pixel diagonally, with white drawn on top, give
				// outlined text that reads on any background.
				int offset = 1;
				GUI.color = Color.black;
				GUI.Label (new Rect (screenPos.x + cameraDistance + offset, Screen.height - screenPos.y + offset, 300, 500), overlayText);
				GUI.Label (new Rect (screenPos.x + cameraDistance + offset, Screen.height - screenPos.y - offset, 300, 500), overlayText);
				GUI.Label (new Rect (screenPos.x + cameraDistance - offset, Screen.height - screenPos.y + offset, 300, 500), overlayText);
				GUI.Label (new Rect (screenPos.x + cameraDistance - offset, Screen.height - screenPos.y - offset, 300, 500), overlayText);

				GUI.color = Color.white;
				GUI.Label (new Rect (screenPos.x + cameraDistance, Screen.height - screenPos.y, 300, 500), overlayText);
			} else {
				int offset = 1;
				 screenPos.x = Screen.width /2;
				screenPos.y =  Screen.height - 50 ;
				GUI.color = Color.black;
				GUI.Label (new Rect (screenPos.x + cameraDistance + offset, Screen.height - screenPos.y + offset, 300, 500), overlayText);
				GUI.Label (new Rect (screenPos.x + cameraDistance + offset, Screen.height - screenPos.y - offset, 300, 500), overlayText);
				GUI.Label (new Rect (screenPos.x + cameraDistance - offset, Screen.height - screenPos.y + offset , 300, 500), overlayText);
				GUI.Label (new Rect (screenPos.x + cameraDistance - offset, Screen.height - screenPos.y - offset , 300, 500), overlayText);

				GUI.color = Color.white;
				GUI.Label (new Rect (screenPos.x + cameraDistance, Screen.height - screenPos.y, 300, 500), overlayText);
			}
		
			}}//if echeosystem is availible
	}



////show overlay informations



public virtual float correctangle (float ang){

		while (ang > 360) ang -= 360;
		while (ang < 0) ang += 360;

		// The loops leave ang within 0 to 360 inclusive: 725 becomes 5, -30 becomes 330, and 360
		// is kept as 360.
		return ang;
	}










 public virtual void ChangeBoid (int changeNo) {
	// IndexOf gives -1 when activeBoid isn't in this system, so a step of +1 lands on boid 0.
	int boidNo = echoSystem.boid.IndexOf(activeBoid)  ;
	if(activeBoid==null)  return;
	setPathHistoryToActiveBoid (activeBoid, false);
	boidNo += changeNo;
	// Wraps one step past either end: with 5 boids, index 4 +1 gives 0 and index 0 -1 gives 4.
	if (boidNo >= echoSystem.boid.Count)  boidNo = 0;
	if (boidNo <0) boidNo = echoSystem.boid.Count-1;
		activeBoid =  echoSystem.boid[boidNo];

	 refreshCameras ();
	 setPathHistoryToActiveBoid (activeBoid, showPathHistory);
	
}




 public virtual void ChangeEchoSystem (int changeNo) {
	bool desiredActive = true;
	
	setPathHistoryToActiveBoid (activeBoid, false);
	activeEchoSystemNo += changeNo;
	if (activeEchoSystemNo >= echoSystemScripts.Length) {
		activeEchoSystemNo = 0;
	}
	if (activeEchoSystemNo <0) activeEchoSystemNo = echoSystemScripts.Length-1;
	// activeSelf checks only the object's own flag, not its parents. An inactive system still
	// becomes echoSystem, but gizmos and the overlay are turned off.
	if (echoSystemScripts[activeEchoSystemNo].transform.gameObject.activeSelf == desiredActive) 
		echoSystemAvaible = true;
	
	else echoSystemAvaible  = false;
	
	echoSystem = echoSystemScripts [activeEchoSystemNo];
	
	
		// A system with no boids leaves nothing selected.
		activeBoid = echoSystem.boid.Count > 0 ? echoSystem.boid[0] : null;

	
	setPathHistoryToActiveBoid (activeBoid, showPathHistory);
	refreshCameras ();
	
}


public virtual void OnGUI() {

	 Font preFont = GUI.skin.font;
	

		// The overlay is drawn before the debugPage check, so it shows even when the buttons are
		// hidden.
		if (showOverlayBoidInfo)
		showOverlayBoidInfoOnGUI ();
		



			if (debugPage == -1) return;

			GUI.skin.font = preFont;
		
		
		if (GUI.Button(new Rect(50,  10, 120, 40), echoSystemScripts[activeEchoSystemNo].name))  
						ChangeEchoSystem (1);	
		
		if (GUI.Button(new Rect(230, 10, 80, 40  ), "Cam " + mainCamType))  
			{mainCamType ++;
			if (mainCamType > 2 ) mainCamType = 0;
			refreshCameras ();	
		}	
		
		// The label shows the active boid's index, or -1 when nothing is selected.
		if (GUI.Button(new Rect(180, 10, 60, 40   ), "b " + echoSystem.boid.IndexOf(activeBoid) ))  
			ChangeBoid (1);	
		
	// The label divides as a float: 10 shows 1 and 2 shows 0.2.
	if (GUI.Button(new Rect(410, 10, 80, 40 ), "Slw" + simulationTimeScale/10  ))  
	{
			simulationTimeScale += 2;
			if (simulationTimeScale >10) 
							simulationTimeScale =0;
			if (simulationTimeScale ==0) 
							Time.timeScale =0;
			else Time.timeScale = defaultTimeScale * simulationTimeScale/10;

	}


		
		
	}
	
	public virtual void Main() {
	
	}
	



}
