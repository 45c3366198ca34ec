using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Building : MonoBehaviour
{
	public bool enabBuilding;
	public bool manualBuild = true;
	//May be unnecessary
	public bool hasNumpad = true;
	public GameObject player;

	// Brick currently shown at construction site
	public GameObject brick;

	// Holds build metadata required for building and testing.
	public BrickData brData;

	// Brick metadata cache.
	public ShiftVector shiftVector = new ShiftVector();
	public bool brickIsRotating;
	public GameObject tempBricks;
	public GameObject objsToRemove;

	// Brick Refs
	public GameObject brickCatsPar;

	// GameObject array of main brick categories
	public GameObject[] brickCats;

	// Store the count of each brick sub-category
	public int[] catBrCount;

	// Store index of currently selected brick of each main-category
	public int[] catBrLastObj;

	// Currently active brick category
	public int brCatCurrent;

	// Allow/ban brick raycasting and building when raycasting over UI
	public bool allowRaycasting = true;

	// Counter to avoid instantly rewriting position on key hold
	private readonly int coolDownLimit_Pos = 4;
	private readonly int coolDownLimit_Plant = 2;
	private int coolDown_Pos;
	private int coolDown_Plant;
	private int shiftMethod;
	private IEnumerator brErrorFunc;
	private bool pressingFS;
	private bool wasPressingFS;
	private float fullShiftDelay;

	//Attached to CamArm
	public GameObject CamArmature;

	// Scripts
	private GUIs GUIs;
	private GameObject OctreeParent;
	private OctreeStruct OctreeStruct;
	private FloorGen FloorGen;
	private GameDebug GameDebug;

	private void Start()
	{
		tempBricks = GameObject.Find("TempBricks");
		objsToRemove = GameObject.Find("ObjsToRemove");

		GUIs = GetComponent<GUIs>();
		OctreeParent = GameObject.Find("OctreesParent");
		OctreeStruct = OctreeParent.GetComponent<OctreeStruct>();
		FloorGen = GetComponent<FloorGen>();
		GameDebug = GetComponent<GameDebug>();

		LoadBricksIntoCats();
	}

	private void Update()
	{
		if( GUIs.gamePaused )
		{
			return;
		}

		BuildControlsCheck();
		AutoBuilding();
		ShiftOrientationAdjust();
	}

	// Populate brick category statistics (NOT sub-category globals)
	// [EDITOR DEPENDANT] Requrires "BricksRef" folder tree to exist,
	// with category folders directly inside the parent
	// that are populated with bricks.
	// 
	// "catBrLastObj": index of the last selected brick of the cat,
	//  parallel with the cat index in brickCats[].
	// "catBrCount": a count of every total brick in each category,
	//  parallel with the cat index in brickCats[]
	private void LoadBricksIntoCats()
	{
		brickCatsPar = GameObject.Find("BricksRef");

		// Count number of children of parent
		var count = brickCatsPar.transform.childCount;

		// Load each hardcoded child into the brickCats GameObject array;
		// The count of each brick sub-category is stored in catBrCount array.
		brickCats = new GameObject[count];
		catBrCount = new int[count];
		catBrLastObj = new int[count];

		for(var i = 0; i < count; i++)
		{
			//Do not combine.
			var childObj = brickCatsPar.transform.GetChild(i).gameObject;
			brickCats[i] = childObj;
			catBrCount[i] = childObj.transform.childCount;
			catBrLastObj[i] = 0;
		}
	}

	public void BuildControlsCheck()
	{
		if(Input.anyKeyDown || Input.anyKey)
		{
			if(brick != null && enabBuilding)
			{
				if(manualBuild)
				{
					if(Input.GetButtonDown("Fire1") && allowRaycasting)
					{
						var cam = Camera.main;
						var camTr = cam.transform;
						var ray = new Ray(camTr.position, camTr.forward);

						// Layer mask ~(1 << 9) ignores layer 9 for the aim ray; the same mask is
						// used for every aim raycast in this class.
						if(Physics.Raycast(ray, out var hit, 100, ~(1 << 9)))
						{
							brick.transform.position = SnapBrPos(hit.point);
						}
					}

					// Counts frames since the last shift up to the limit; held shift keys only act
					// once it is reached, while a fresh press always acts.
					if(coolDown_Pos < coolDownLimit_Pos)
					{
						coolDown_Pos++;
					}

					// && binds tighter than ||, so a new press shifts immediately and only a held
					// key waits for the cooldown. The else-if chain allows one axis per frame.
					if(Input.GetButtonDown("Shift Brick X") ||
					   Input.GetButton("Shift Brick X") &&
					   coolDown_Pos >= coolDownLimit_Pos)
					{
						if(Input.GetAxis("Shift Brick X") > 0)
						{
							ShiftTempBrick(shiftVector.right);
						}
						else if(Input.GetAxis("Shift Brick X") < 0)
						{
							ShiftTempBrick(shiftVector.left);
						}
					}
					else if(Input.GetButtonDown("Shift Brick Y") ||
							Input.GetButton("Shift Brick Y") &&
							coolDown_Pos >= coolDownLimit_Pos)
					{
						if(Input.GetAxis("Shift Brick Y") > 0)
						{
							ShiftTempBrick(shiftVector.up);
						}
						else if(Input.GetAxis("Shift Brick Y") < 0)
						{
							ShiftTempBrick(shiftVector.down);
						}
					}
					else if(Input.GetButtonDown("Shift Brick Z") ||
							Input.GetButton("Shift Brick Z") &&
							coolDown_Pos >= coolDownLimit_Pos)
					{
						if(Input.GetAxis("Shift Brick Z") > 0)
						{
							ShiftTempBrick(shiftVector.forward);
						}
						else if(Input.GetAxis("Shift Brick Z") < 0)
						{
							ShiftTempBrick(shiftVector.back);
						}
					}
				}

				if(coolDown_Plant < coolDownLimit_Plant)
				{
					coolDown_Plant++;
				}

				if(Input.GetButtonDown("Plant Brick") || Input.GetButton("Plant Brick") &&
				   coolDown_Plant >= coolDownLimit_Plant)
				{
					PlantBrick(brick);
				}

				if(!brickIsRotating)
				{
					if(Input.GetButtonDown("Rotate Brick CW"))
					{
						StartCoroutine(RotateBrick(true));
					}
					else if(Input.GetButtonDown("Rotate Brick CCW"))
					{
						StartCoroutine(RotateBrick(false));
					}
				}

				if(Input.GetButtonDown("Cancel Brick"))
				{
					enabBuilding = false;
					if(brick != null)
					{
						DestroyBrick(brick);
					}
				}
			}

			if(Input.GetButtonDown("Open PaintGUI"))
			{
				GUIs.ToggleWindow("PaintSelector");
			}

			if(Input.GetButtonDown("Recolor Brick"))
			{
				RepaintBrickInit();
			}

			if(Input.GetButtonDown("Remove Brick"))
			{
				RemoveBrickInit();
			}

			if(Input.GetButtonDown("Toggle Build Method"))
			{
				manualBuild = !manualBuild;
				GUIs.SetBuildModeIcon(manualBuild);
			}

			if(Input.GetButtonDown("Plate-Shift Up") ||
			   Input.GetButton("Plate-Shift Up") &&
			   coolDown_Pos >= coolDownLimit_Pos)
			{
				if(brick != null)
				{
					ShiftTempBrick(new Vector3(0, 0.2f, 0));
				}
			}
			else if(Input.GetButtonDown("Plate-Shift Down") ||
					Input.GetButton("Plate-Shift Down") &&
					coolDown_Pos >= coolDownLimit_Pos)
			{
				if(brick != null)
				{
					ShiftTempBrick(new Vector3(0, -0.2f, 0));
				}
			}

			// Select Brick Category Hotkeys (Creative Mode)
			if(Input.GetButtonDown("Get Brick Cat 1"))
			{
				brCatCurrent = 0;
				SpawnBrick(brickCats[0].transform.GetChild(Mathf.Abs(catBrLastObj[0])).gameObject);
			}

			if(Input.GetButtonDown("Get Brick Cat 2"))
			{
				brCatCurrent = 1;
				SpawnBrick(brickCats[1].transform.GetChild(Mathf.Abs(catBrLastObj[1])).gameObject);
			}

			if(Input.GetButtonDown("Get Brick Cat 3"))
			{
				brCatCurrent = 2;
				SpawnBrick(brickCats[2].transform.GetChild(Mathf.Abs(catBrLastObj[2])).gameObject);
			}

			if(Input.GetButtonDown("Get Brick Cat 4"))
			{
				brCatCurrent = 3;
				SpawnBrick(brickCats[3].transform.GetChild(Mathf.Abs(catBrLastObj[3])).gameObject);
			}

			if(Input.GetButtonDown("Get Brick Cat 5"))
			{
				brCatCurrent = 4;
				SpawnBrick(brickCats[4].transform.GetChild(Mathf.Abs(catBrLastObj[4])).gameObject);
			}
		}

		// Brick Cycling
		if(brick != null && enabBuilding)
		{
			if(Input.GetButtonDown("Cycle Brick Up") || Input.GetAxis("Mouse ScrollWheel") > 0)
			{
				var i = catBrLastObj[brCatCurrent];

				// Looping check
				if(i++ >= catBrCount[brCatCurrent] - 1)
				{
					i = 0;
				}
				catBrLastObj[brCatCurrent] = i;

				CycleBrick(brickCats[brCatCurrent].transform.GetChild(Mathf.Abs(i)).gameObject);
			}
			else if(Input.GetButtonDown("Cycle Brick Down") || Input.GetAxis("Mouse ScrollWheel") < 0)
			{
				var i = catBrLastObj[brCatCurrent];

				// Looping check
				if(i-- <= 0)
				{
					i = catBrCount[brCatCurrent] - 1;
				}
				catBrLastObj[brCatCurrent] = i;

				CycleBrick(brickCats[brCatCurrent].transform.GetChild(Mathf.Abs(i)).gameObject);
			}
		}

		// Toggle shifting on tap; releasing after a long hold resets it.

		//First detection is true at the same time as
		//the upcoming Getbutton, then becomes false after.
		//
		//So this setup should make it check if(key-down)
		//assuming the last loops were not down, the key is down, and it
		//the timer has passed 0.5 secs.
		pressingFS = Input.GetButton("Toggle Full-Shift");
		// Edge detection against the previous frame: a fresh press toggles brick-sized shifting,
		// and releasing after holding longer than 0.5 s returns to default shifting, so a long
		// hold acts as a temporary toggle.
		if(wasPressingFS)
		{
			if(!pressingFS && Time.timeSinceLevelLoad - fullShiftDelay > 0.5f)
			{
				fullShiftDelay = 0;
				shiftMethod = 0;
				GUIs.SetShiftIcon(false);
				BrickSizeAdjust();
			}
		}

		//keydown so we can test the time difference without checking
		//pressingfs false conditional in the GetButton
		else if(pressingFS)
		{
			fullShiftDelay = Time.timeSinceLevelLoad;
			// Toggles between brick-sized (2) and default (0); the plate-sized mode (1) is never
			// chosen here.
			shiftMethod = shiftMethod != 2 ? 2 : 0;
			GUIs.SetShiftIcon(shiftMethod == 2);
			BrickSizeAdjust();
		}
		wasPressingFS = pressingFS;
	}

	public void AutoBuilding()
	{
		if(!manualBuild && enabBuilding && brick != null)
		{
			var cam = Camera.main;
			var camTr = cam.transform;
			var ray = new Ray(camTr.position, camTr.forward);

			if(Physics.Raycast(ray, out var hit, 100, ~(1 << 9)))
			{
				brick.transform.position = SnapBrPos(hit.point);
			}
		}
	}

	public void ShiftTempBrick(Vector3 dir)
	{
		var tempBrPos = brick.transform.position + dir;
		// Nudges the point up by 0.05 before flooring so a y already on the 0.2 grid doesn't drop
		// a step from float error; e.g. 0.6 stored as 0.59999 becomes 0.64999 and floors to 0.6,
		// not 0.4.
		tempBrPos += new Vector3(0, .05f, 0);

		// Snaps to a fixed 0.5 x 0.2 x 0.5 grid regardless of the current shiftSize, so a
		// brick-sized shift still lands on plate positions.
		tempBrPos.x = Mathf.Floor(tempBrPos.x / .5f) * .5f;
		tempBrPos.y = Mathf.Floor(tempBrPos.y / .2f) * .2f;
		tempBrPos.z = Mathf.Floor(tempBrPos.z / .5f) * .5f;

		brick.transform.position = tempBrPos;
		// Restarting the cooldown means a held shift key repeats only after coolDownLimit_Pos
		// frames.
		coolDown_Pos = 0;
	}

	public void ShiftOrientationAdjust()
	{
		if(!enabBuilding)
		{
			return;
		}

		var vAngle = player.transform.localEulerAngles.y;
		Vector3 shiftSize = shiftVector.shiftSize;
		// Vertical steps follow shiftSize.y for every facing.
		shiftVector.up = new Vector3(0, shiftSize.y, 0);
		shiftVector.down = new Vector3(0, -shiftSize.y, 0);

		// Picks the world axes that match the player's facing quadrant, so "forward" always moves
		// the brick away from the player. localEulerAngles.y is in [0, 360), hence the wrap at
		// 315/45.
		if(vAngle >= 315 || vAngle < 45)
		{
			shiftVector.forward = new Vector3(0, 0, shiftSize.z);
			shiftVector.back = new Vector3(0, 0, -shiftSize.z);
			shiftVector.left = new Vector3(-shiftSize.x, 0, 0);
			shiftVector.right = new Vector3(shiftSize.x, 0, 0);
		}

		else if(vAngle >= 45 && vAngle < 135)
		{
			shiftVector.forward = new Vector3(shiftSize.x, 0, 0);
			shiftVector.back = new Vector3(-shiftSize.x, 0, 0);
			shiftVector.left = new Vector3(0, 0, shiftSize.z);
			shiftVector.right = new Vector3(0, 0, -shiftSize.z);
		}

		else if(vAngle >= 135 && vAngle < 225)
		{
			shiftVector.forward = new Vector3(0, 0, -shiftSize.z);
			shiftVector.back = new Vector3(0, 0, shiftSize.z);
			shiftVector.left = new Vector3(shiftSize.x, 0, 0);
			shiftVector.right = new Vector3(-shiftSize.x, 0, 0);
		}

		else
		{
			shiftVector.forward = new Vector3(-shiftSize.x, 0, 0);
			shiftVector.back = new Vector3(shiftSize.x, 0, 0);
			shiftVector.left = new Vector3(0, 0, -shiftSize.z);
			shiftVector.right = new Vector3(0, 0, shiftSize.z);
		}
	}

	/// <summary>
	/// x and z are floored but y is ceiled, so a hit on a surface rounds up onto the next layer
	/// rather than into the surface; e.g. with y step 0.6, a hit at y=0.1 snaps to 0.6.
	/// </summary>
	public Vector3 SnapBrPos(Vector3 pos)
	{
		var bigDim = shiftVector.shiftSize;
		pos.x = Mathf.Floor(pos.x / bigDim.x) * bigDim.x;
		pos.y = Mathf.Ceil(pos.y / bigDim.y) * bigDim.y;
		pos.z = Mathf.Floor(pos.z / bigDim.z) * bigDim.z;

		return pos;
	}

	//Horizontal cap size should match floor gen
	//subdividions.
	public void BrickSizeAdjust()
	{
		// Plate-sized shifting
		if(shiftMethod == 1)
		{
			shiftVector.shiftSize = new Vector3(0.5f, .2f, 0.5f);
		}

		// Brick-sized shifting
		else if(shiftMethod == 2)
		{
			// brData is only meaningful while a brick exists; without one, shiftSize keeps its
			// previous value.
			if(brick != null)
			{
				shiftVector.shiftSize = brData.sizeM;
			}
		}

		// Default shifting
		else
		{
			shiftVector.shiftSize = new Vector3(0.5f, .6f, 0.5f);
		}
	}

	public void SpawnBrick(GameObject refBrick)
	{
		if(refBrick == null || allowRaycasting == false)
		{
			return;
		}

		var cam = Camera.main;
		var camTr = cam.transform;
		var ray = new Ray(camTr.position, camTr.forward);

		if(Physics.Raycast(ray, out var hit, 100, ~(1 << 9)))
		{
			// The previous preview is destroyed only when the raycast hits; with no hit, nothing
			// changes and the old preview stays.
			if(brick != null)
			{
				DestroyBrick(brick);
			}

			var c = GetBrickColor();
			brick = CloneBrick(refBrick, SnapBrPos(hit.point), c, 0);

			brick.transform.parent = tempBricks.transform;
			// The preview's collider is off so the aim raycasts don't hit the preview itself.
			brick.GetComponent<MeshCollider>().enabled = false;

			brData = brick.GetComponent<BrickData>();
			brData.color = c;
			brData.refBrick = refBrick;

			enabBuilding = true;
			// -1 makes SetRotModel pick the rotation from the player's facing.
			SetRotModel(-1);
		}
	}

	public void CycleBrick(GameObject refBrick)
	{
		if(refBrick == null)
		{
			return;
		}

		var c = GetBrickColor();

		// Reads position and rotation before the old preview is destroyed so the new brick keeps
		// both.
		var bPos = brick.transform.position;
		var curR = brick.GetComponent<BrickData>().rotationID;

		if(brick != null)
		{
			DestroyBrick(brick);
		}

		brick = CloneBrick(refBrick, bPos, c, 0);
		brick.transform.parent = tempBricks.transform;
		brick.GetComponent<MeshCollider>().enabled = false;

		brData = brick.GetComponent<BrickData>();
		brData.color = c;
		brData.refBrick = refBrick;

		enabBuilding = true;
		SetRotModel(curR);
	}

	public void RemoveBrickInit()
	{
		var cam = Camera.main;
		var camTr = cam.transform;
		var ray = new Ray(camTr.position, camTr.forward);

		const float rayDist = 10f;
		const float shootForce = 80f;

		if(Physics.Raycast(ray, out var hit, rayDist, ~(1 << 9)))
		{
			var hitObj = hit.transform.gameObject;

			if(hitObj.tag != "BuildMeshGO")
			{
				if(hitObj.tag == "PhysicsBrick")
				{
					hitObj.GetComponent<BrickData>().spawnTime = Time.timeSinceLevelLoad;
					hitObj.GetComponent<Rigidbody>().AddForceAtPosition(ray.direction * shootForce,
						hit.point - hitObj.transform.position);
				}

				return;
			}
		}
		else
		{
			return;
		}

		var tarPoint = hit.point;

		var rayForce = ray.direction * shootForce;

		var brBounds = OctreeStruct.GetBrick(OctreeStruct.Octree, tarPoint);

		if(brBounds.size != Vector3.zero)
		{
			OctreeStruct.RemoveBrick(OctreeStruct.Octree_Mesh, rayForce, tarPoint, brBounds);
		}
	}

	public void RepaintBrickInit()
	{
		var cam = Camera.main;
		var camTr = cam.transform;
		var ray = new Ray(camTr.position, camTr.forward);
		const float rayDist = 10;

		if(Physics.Raycast(ray, out var hit, rayDist, ~(1 << 9)))
		{
			var hitObj = hit.transform.gameObject;

			if(hitObj.tag != "BuildMeshGO")
			{
				if(hitObj.tag == "PhysicsBrick")
				{
					hitObj.GetComponent<BrickData>().spawnTime = Time.timeSinceLevelLoad;
					RecolorBrick(hitObj, GetBrickColor());
				}
				else if(hitObj.tag == "BrFloorPlane")
				{
					hitObj.GetComponent<MeshRenderer>().material.color = GetBrickColor();
				}

				return;
			}
		}
		else
		{
			return;
		}

		var tarPoint = hit.point;

		var brBounds = OctreeStruct.GetBrick(OctreeStruct.Octree, tarPoint);

		if(brBounds.size != Vector3.zero)
		{
			OctreeStruct.RepaintBrick(OctreeStruct.Octree_Mesh, tarPoint, GetBrickColor(), brBounds);
		}
	}

	public void PlantBrick(GameObject brick)
	{
		// The plant cooldown restarts even when planting is refused, so a held plant key keeps
		// waiting.
		coolDown_Plant = 0;

		if(brickIsRotating)
		{
			return;
		}

		var data = brick.GetComponents<BrickMeshData>();
		// Uses the BrickMeshData for the current rotation; components are indexed by rotationID
		// 0-3, so each brick needs at least four.
		var meshData = data[brData.rotationID];

		var brickPosition = brick.transform.position;

		brData = brick.GetComponent<BrickData>();
		brData.position = brickPosition;
		var scale = brData.sizeM;

		var meshLists = new[]
		{
			meshData.gridMeshes_X,
			meshData.gridMeshes_D,
			meshData.gridMeshes_U,
			meshData.gridMeshes_B
		};

		string[] shortDir = { "X", "D", "U", "B" };

		// Enlarge octree
		OctreeStruct.EnlargeBrGTree(brickPosition, scale);
		OctreeStruct.EnlargeMeshTree(brickPosition, scale);
		var octree = OctreeStruct.Octree;
		var octreeMesh = OctreeStruct.Octree_Mesh;

		// Check surroundings by trying to fit grid meshes into the brick grids
		var checkBrResult = OctreeStruct.CheckBrGrid(meshLists, shortDir, brickPosition);

		// The error display runs on every plant attempt, including success with result 0.
		// The previous error display is stopped, so it can't clear the new one early.
		if(brErrorFunc != null)
		{
			StopCoroutine(brErrorFunc);
		}
		brErrorFunc = GUIs.SetBrError(checkBrResult);
		StartCoroutine(brErrorFunc);

		// Any nonzero result means the grid meshes didn't fit, and nothing is added to either
		// tree.
		if(checkBrResult != 0)
		{
			return;
		}

		// Add current grid configuration to the octree.
		for(var i = 0; i < meshLists.Length; i++)
		{
			var meshList = meshLists[i];

			for(var j = 0; j < meshList.Length; j++)
			{
				var meshBounds = meshList[j].bounds;
				// Grid mesh bounds are local to the brick, so they are offset by the brick's
				// position before insertion.
				var newBounds = new Bounds(meshBounds.center + brickPosition, meshBounds.size);
				OctreeStruct.AddToBrGridTree(octree, newBounds, shortDir[i], octree.bounds.min, octree.bounds.size);
			}
		}

		// Add current mesh reference to the octree.
		var meshBound = meshData.boundsMesh.bounds;
		var brBounds = new Bounds(meshBound.center + brickPosition, meshBound.size);

		OctreeStruct.AddToMeshTree(brick, octreeMesh, brBounds, octreeMesh.bounds.min, octreeMesh.bounds.size);

		if(GUIs.randColor.isOn)
		{
			RecolorBrick(brick, GetBrickColor());
		}
	}

	/// <summary>
	/// Rotate the build model using coroutines.
	///
	/// Originally, mouse rotations would carry over into
	/// the brick rotations when brOffset is calcualted
	/// (which at the time, was before the loop)
	/// because it was based on "orientation" which
	/// was a representation of the brick's rotate int.
	///
	/// Two breakthroughs were needed to fix this; offset is now based
	/// on a shifted position of the original position, so mouse controls
	/// become irrelevant and dont need to be blocked out. Additionally,
	/// Camera control was factored out of the Orientation class.
	///
	/// Orientation has 3 parameters; its player x-axis Y rotation,
	/// its rotateID, and its new shifted position.
	///
	/// This function simply checks what direction the button was inputted,
	/// then passes the current rotation int along with the direction to
	/// the orientation function.
	///
	/// The need for a coroutine was simple; changes to the brick
	/// set oriented after a single button press would not carry
	/// to holding the button because we had a check for a change
	/// in orientation. Original positions are only shifted every 10
	/// Orientation() calls or so, creating a lag were by the first two
	/// shifts were always the same, no matter what changed in orientation
	/// or mouse. With a coroutine, the 2-loop-old position stuck forever
	/// because orientationD had the same value in subsequent calls because
	/// of hold conditional.
	///
	/// A system with a smoother check than checking for a different orientation
	/// type integer may be possible.
	/// </summary>
	public IEnumerator RotateBrick(bool rotateCW)
	{
		if(brick == null || brickIsRotating)
		{
			yield break;
		}

		// Animates a temporary copy and hides the real brick; the real brick only receives the
		// final rotation by mesh swap, so its transform rotation stays identity.
		var tmpBrick = Instantiate(brick, brick.transform.position, Quaternion.identity);

		var brData = brick.GetComponent<BrickData>();
		var cent = brData.centroid;
		brickIsRotating = true;

		brick.SetActive(false);

		var brRot = 0;
		var orPos = tmpBrick.transform.position;
		var totDeg = 0f;

		// Steps 30 degrees per frame while the next step stays under 90: 0, 30, 60 gives two steps
		// in total. The visible swing is cut short before the final mesh swap.
		while(totDeg + 30 < 90 && totDeg - 30 > -90)
		{
			if(rotateCW)
			{
				tmpBrick.transform.RotateAround(orPos + cent, Vector3.up, 30);
				totDeg += 30;
			}
			else
			{
				tmpBrick.transform.RotateAround(orPos + cent, Vector3.up, -30);
				totDeg -= 30;
			}

			yield return null;
		}


		//Necessary to keep brick rotID up-to-date.
		//Allowing for instant placement, taking into account
		//the original quarter-rotation.
		if(rotateCW)
		{
			// Rotation IDs wrap within 0-3: CW from 3 gives 0, CCW from 0 gives -1, which becomes
			// 3 below.
			brRot = (brData.rotationID + 1) % 4;
		}
		else
		{
			brRot = brData.rotationID - 1;
		}

		if(brRot < 0)
		{
			brRot = 3;
		}

		// Cleared before the swap so planting and new rotations work again once the final model is
		// set.
		brickIsRotating = false;
		Destroy(tmpBrick);

		//This is best because it avoids needing to reinit the brick.
		SetRotModel(brRot);
		brick.SetActive(true);
	}

	// Rotates the build model (.brick) using the mesh replacement process.
	// If the conditional is -1, use player camera rotation to determine
	// which rotID to load for the summoned brick.
	//
	// If brRot != -1, brRot is used for the function parameter.
	public void SetRotModel(int brRot)
	{
		// Same quadrant boundaries as ShiftOrientationAdjust, so the spawned rotation matches the
		// shift axes.
		if(brRot == -1)
		{
			var camRot = player.transform.localEulerAngles.y;

			// Originally brRot was an angle,
			// but we should make this modular.
			if(camRot >= 315 || camRot < 45)
			{
				brRot = 0;
			}
			else if(camRot >= 45 && camRot < 135)
			{
				brRot = 1;
			}
			else if(camRot >= 135 && camRot < 225)
			{
				brRot = 2;
			}
			else
			{
				brRot = 3;
			}
		}

		var data = brick.GetComponents<BrickMeshData>();
		var meshData = data[brRot];

		var rendMesh = meshData.renderMesh;
		var colMesh = meshData.collisionMesh;

		brick.GetComponent<MeshFilter>().mesh = rendMesh;
		// CloneBrick's collision copy is held by nothing else once the shared mesh replaces it.
		DestroyCollisionCopy(brick);
		brick.GetComponent<MeshCollider>().sharedMesh = colMesh;

		// brData must refer to this brick's BrickData; CycleBrick and SpawnBrick assign it before
		// calling here.
		brData.rotationID = brRot;
		brData.sizeM = meshData.sizeM;
		brData.sizeS = meshData.sizeS;

		// The shift size depends on sizeM for the new rotation, so it is recomputed after every
		// rotation change.
		BrickSizeAdjust();
	}

	public void UpdateBrColor()
	{
		if(brick == null)
		{
			return;
		}

		//fixed an infuriating bug where removed verts in
		//grid meshes (based on invis/holes) would not be
		//recolored by only updating one mesh's holes. It's somehow
		//done now, I bet it's basically still the same as the old system.
		//(What's important is that the actual values of hole verts remain
		//in the correct list along with changes in the color referenced
		//in the iterators)
		RecolorBrick(brick, GetBrickColor());
	}

	public void RecolorBrick(GameObject obj, Color color)
	{
		if(obj == null)
		{
			return;
		}

		// Skip processing holes if this color has opacity
		var hasAlpha = color.a < 1f;

		var metaData = obj.GetComponents<BrickMeshData>();
		var data = obj.GetComponent<BrickData>();

		// Should same color, but this is
		// retained build info, prob useful for baking
		// on top of in the furure with EXR files, which should
		// be possible in Unity.
		var rotID = data.rotationID;
		data.color = color;

		var meshData = metaData[rotID];

		// Copy the outer vert colors onto a new list
		// Then, alter colors on that copy
		// (Needed because reference of the list needs to remain)
		var cols = meshData.colorsRef;
		var colorCount = cols.Length;
		var newGrCols = new Color[colorCount];
		var unsetColor = new Color(1f, 1f, 1f, 1f);

		for(var i = 0; i < colorCount; i++)
		{
			var oldColor = cols[i];

			// Pure white marks a vertex that takes the brick color; any other stored color is
			// kept, such as printed or textured parts.
			if(oldColor == unsetColor)
			{
				newGrCols[i] = color;
			}
			else
			{
				newGrCols[i] = oldColor;
			}
		}

		var tris = meshData.trisRef;
		var clrTris = meshData.vClrTrisRef;
		var texClrTris = meshData.vtClrTrisRef;

		//Build actual triangle set from refs

		//Opacity check
		var grTrisList = new List<int>();
		var holeTrisList = new List<int>();
		if(!hasAlpha)
		{
			grTrisList.AddRange(tris);
		}
		else
		{
			holeTrisList.AddRange(tris);
		}

		grTrisList.AddRange(clrTris);
		holeTrisList.AddRange(texClrTris);

		var newOuterTris = grTrisList.ToArray();
		var newInnerTris = holeTrisList.ToArray();

		// All four rotation meshes are rebuilt, so a later rotation shows the same color without
		// recoloring.
		for(var i = 0; i < 4; i++)
		{
			//Linked by ref values to the normal mesh.
			var currentData = metaData[i];
			var currentRendMesh = currentData.renderMesh;

			//Store the mesh vertices in a var to be set next.
			//Lets you avoid rebuilding the mesh from scratch,
			//instead rebuilding it without triangles only.
			var verts = currentRendMesh.vertices;
			var uvs = currentRendMesh.uv;
			var norms = currentRendMesh.normals;
			var tans = currentRendMesh.tangents;
			currentRendMesh.Clear();

			// Reload old verts and less important data first.
			currentRendMesh.vertices = verts;
			currentRendMesh.uv = uvs;
			// The submesh count must be set before SetTriangles assigns submesh 1.
			currentRendMesh.subMeshCount = 2;

			// Load new tris by section
			currentRendMesh.SetTriangles(newOuterTris, 0);
			currentRendMesh.SetTriangles(newInnerTris, 1);

			currentRendMesh.colors = newGrCols;
			currentRendMesh.normals = norms;
			currentRendMesh.tangents = tans;

			// Only the mesh for the current rotation is reassigned to the filter.
			if(i == rotID)
			{
				obj.GetComponent<MeshFilter>().mesh = currentRendMesh;
			}
		}
	}

	public Color GetBrickColor()
	{
		if(GUIs.randColor.isOn)
		{
			// Half the random colors are opaque; the other half get alpha in [0.2, 1], which
			// RecolorBrick treats as translucent below 1.
			return Random.value < 0.5f
				? Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f)
				: Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f, 0.2f, 1f);
		}
		
		return GUIs.colorPrev.color;
	}

	//Transfer brick mesh and cache data from a real brick class.
	public GameObject CloneBrick(GameObject refBrick, Vector3 pos, Color newColor, int rotID)
	{
		//Do not alter the physship's grid/octree, otherwise
		//moving can become inaccurate.

		var clone = Instantiate(refBrick, pos, Quaternion.identity);
		clone.SetActive(true);
		var cData = clone.GetComponent<BrickData>();

		//Data was already cloned to clone in instantiate.
		//Make the current clone stored in each variant truly unique,
		//but is a copy of what it should be.
		var metaData = clone.GetComponents<BrickMeshData>();

		// Each rotation gets its own copy of the render mesh so recoloring one clone leaves the
		// reference brick and other clones untouched.
		for(int i = 0; i < 4; i++)
		{
			var newMesh = Instantiate(metaData[i].renderMesh);
			newMesh.name = "ClonedMesh_" + Time.timeSinceLevelLoad + "_" + i;
			metaData[i].renderMesh = newMesh;

			//Only the brick being displayed should have its mesh filter edited
			if(i == rotID)
			{
				// Cleared and then reassigned so the filter and collider pick up the new mesh; the
				// collider is also toggled off and on to rebuild it.
				clone.GetComponent<MeshFilter>().mesh = null;
				clone.GetComponent<MeshFilter>().mesh = newMesh;
				cData.renderMesh = newMesh;

				// Only the collision mesh for the displayed rotation is copied; SetRotModel later
				// assigns the shared collision meshes for other rotations.
				var cMesh = metaData[i].collisionMesh;
				var clonedColl = Instantiate(cMesh);
				clonedColl.name = "ClonedColMesh_" + Time.timeSinceLevelLoad + "_" + i;

				var cMeshColl = clone.GetComponent<MeshCollider>();
				cMeshColl.sharedMesh = null;
				cMeshColl.sharedMesh = clonedColl;
				cMeshColl.enabled = false;
				cMeshColl.enabled = true;
			}
		}


		RecolorBrick(clone, newColor);

		return clone;
	}

	//Destroy a brick made by CloneBrick, with the mesh copies it made for it.
	public void DestroyBrick(GameObject obj)
	{
		var metaData = obj.GetComponents<BrickMeshData>();
		for(int i = 0; i < 4; i++)
		{
			Destroy(metaData[i].renderMesh);
		}

		// The collider holds CloneBrick's collision copy until SetRotModel sets a shared one.
		DestroyCollisionCopy(obj);
		Destroy(obj);
	}

	//Destroy the collider's mesh when it is CloneBrick's copy and not the turn's shared one.
	private void DestroyCollisionCopy(GameObject obj)
	{
		var collMesh = obj.GetComponent<MeshCollider>().sharedMesh;
		if(collMesh != obj.GetComponents<BrickMeshData>()[obj.GetComponent<BrickData>().rotationID].collisionMesh)
		{
			Destroy(collMesh);
		}
	}

	/// <summary>
	/// Per-direction shift steps. ShiftOrientationAdjust recomputes them every building frame from
	/// shiftSize, so these starting values only matter before that first runs.
	/// </summary>
	public class ShiftVector
	{
		public Vector3 up = new Vector3(0, .2f, 0);
		public Vector3 down = new Vector3(0, -.2f, 0);
		public Vector3 forward = new Vector3(0, 0, .5f);
		public Vector3 back = new Vector3(0, 0, -.5f);
		public Vector3 left = new Vector3(-.5f, 0, 0);
		public Vector3 right = new Vector3(.5f, 0, 0);
		public Vector3 shiftSize = new Vector3(.5f, .2f, .5f);
	}
}

public static class ExtendingVector3
{
	public static bool IsGreaterOrEqual(this Vector3 local, Vector3 other)
	{
		// Mathf.Approximately makes "equal" tolerant to float error; all three axes must pass.
		var xIsG = local.x > other.x || Mathf.Approximately(local.x, other.x);
		var yIsG = local.y > other.y || Mathf.Approximately(local.y, other.y);
		var zIsG = local.z > other.z || Mathf.Approximately(local.z, other.z);

		if(xIsG && yIsG && zIsG)
		{
			return true;
		}

		return false;
	}

	public static bool IsGreater(this Vector3 local, Vector3 other)
	{
		var xIsG = local.x > other.x;
		var yIsG = local.y > other.y;
		var zIsG = local.z > other.z;

		if(xIsG && yIsG && zIsG)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// True if any one axis is greater, unlike IsGreater, which needs all three.
	/// </summary>
	public static bool IsCompGreater(this Vector3 local, Vector3 other)
	{
		var xIsG = local.x > other.x;
		var yIsG = local.y > other.y;
		var zIsG = local.z > other.z;

		if(xIsG || yIsG || zIsG)
		{
			return true;
		}

		return false;
	}

	public static bool IsLesserOrEqual(this Vector3 local, Vector3 other)
	{
		// Lesser-or-equal on every axis, using the same float tolerance as IsGreaterOrEqual.
		var xIsL = local.x < other.x || Mathf.Approximately(local.x, other.x);
		var yIsL = local.y < other.y || Mathf.Approximately(local.y, other.y);
		var zIsL = local.z < other.z || Mathf.Approximately(local.z, other.z);

		if(xIsL && yIsL && zIsL)
		{
			return true;
		}

		return false;
	}

	public static bool IsLesser(this Vector3 local, Vector3 other)
	{
		var xIsL = local.x < other.x;
		var yIsL = local.y < other.y;
		var zIsL = local.z < other.z;

		if(xIsL && yIsL && zIsL)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// True if any one axis is smaller, unlike IsLesser, which needs all three.
	/// </summary>
	public static bool IsCompLesser(this Vector3 local, Vector3 other)
	{
		var xIsL = local.x < other.x;
		var yIsL = local.y < other.y;
		var zIsL = local.z < other.z;

		if(xIsL || yIsL || zIsL)
		{
			return true;
		}

		return false;
	}
}
