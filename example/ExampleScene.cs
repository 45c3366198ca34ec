/*
 * Builds in code a test scene for the brick-building scripts and drives it with text commands. The
 * scene holds a catalogue of placeholder bricks, a camera player, a GameManager carrying Building,
 * GUIs, FloorGen and GameDebug, and a canvas of widgets. Run turns each command into a camera
 * pose, frame steps, a widget click or a held button. After each command, State reads a one-line
 * summary back from the live objects. In the stub host, Start and Update run only inside
 * Host.RunFrame, so the constructor can finish wiring fields before any script runs.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Does Unity's part: sets up in code the scene Unity would load, feeds input a frame at a time
// and tells what the screen would show.
public class ExampleScene
{
	/// <summary>
	/// Metres per stud across and per plate in height; a three-plate brick is 0.6 m tall.
	/// </summary>
	private const float stud = 0.5f;
	private const float plate = 0.2f;

	// Placeholder bricks for the five categories: studs across, studs along, plates high.
	private static readonly int[][][] catalogue =
	{
		new[] { new[] { 1, 1, 3 }, new[] { 1, 2, 3 }, new[] { 2, 2, 3 }, new[] { 2, 4, 3 } },
		new[] { new[] { 1, 1, 1 }, new[] { 1, 2, 1 }, new[] { 2, 4, 1 } },
		new[] { new[] { 1, 4, 3 }, new[] { 1, 6, 3 } },
		new[] { new[] { 2, 6, 1 }, new[] { 4, 4, 1 } },
		new[] { new[] { 1, 1, 6 }, new[] { 1, 2, 6 } }
	};

	/// <summary>
	/// Indices into the eight corners that Box makes, three per triangle: 36 entries, 12 triangles.
	/// </summary>
	private static readonly int[] boxTris =
	{
		0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5
	};

	public readonly Building Building;
	public readonly GUIs GUIs;
	public readonly FloorGen FloorGen;
	public readonly OctreeStruct OctreeStruct;
	public readonly GameObject Player;
	public readonly GameObject ObjsToRemove;

	public ExampleScene()
	{
		// Reset comes first because the stub host keeps its objects, coroutines and input in
		// static lists. Without it, a second scene would still hold the first scene's objects, and
		// GameObject.Find could return them.
		Host.Reset();
		// Neither object is kept in a field, so they can be reached only by name through
		// GameObject.Find.
		new GameObject("MapObjects");
		new GameObject("TempBricks");
		ObjsToRemove = new GameObject("ObjsToRemove");
		OctreeStruct = new GameObject("OctreesParent").AddComponent<OctreeStruct>();

		var bricksRef = new GameObject("BricksRef");
		// BricksRef gets one child per category, named Category 1 to Category 5, each holding its
		// inactive bricks in catalogue order.
		for(var c = 0; c < catalogue.Length; c++)
		{
			var cat = Child("Category " + (c + 1), bricksRef);
			foreach(var b in catalogue[c])
			{
				PlaceholderBrick(b[0], b[1], b[2]).transform.parent = cat.transform;
			}
		}

		// The player is the camera: Look moves and turns this object, and State casts its aiming
		// ray from it.
		Player = new GameObject("Player") { tag = "MainCamera" };
		Player.AddComponent<Camera>();
		Look(0.1f, 2, -1.9f, 45, 0);

		var manager = new GameObject("GameManager");
		Building = manager.AddComponent<Building>();
		GUIs = manager.AddComponent<GUIs>();
		FloorGen = manager.AddComponent<FloorGen>();
		manager.AddComponent<GameDebug>();
		Building.player = Player;
		FloorGen.mat_Floor = new Material();
		OctreeStruct.building = Building;

		var canvas = new GameObject("Canvas");
		GUIs.randColor = Child("RandomColor", canvas).AddComponent<Toggle>();
		GUIs.colorPrev = Child("ColorPreview", canvas).AddComponent<Image>();
		GUIs.colorPrev.color = new Color(1, 0, 0);
		GUIs.brErrorText = Child("ErrorText", canvas).AddComponent<Text>();
		GUIs.manualBuildIcon = Child("ManualBuildIcon", canvas);
		// The starting state has the manual-build and default-shift icons on and their partners
		// off, which State reports as manual and default.
		GUIs.autoBuildIcon = Child("AutoBuildIcon", canvas, false);
		GUIs.defaultShiftIcon = Child("DefaultShiftIcon", canvas);
		GUIs.fullShiftIcon = Child("FullShiftIcon", canvas, false);
		GUIs.windows = Child("Windows", canvas);
		// Both windows start closed. Swatches are children of PaintSelector, so while it is
		// inactive, GameObject.Find skips them and clicking a swatch does nothing.
		Child("PauseMenu", GUIs.windows, false);
		var paint = Child("PaintSelector", GUIs.windows, false);
		Swatch("Red", new Color(1, 0, 0), paint);
		Swatch("Yellow", new Color(1, 1, 0), paint);
		Swatch("Green", new Color(0, 1, 0), paint);
		Swatch("Blue", new Color(0, 0, 1), paint);
		Swatch("White", new Color(1, 1, 1), paint);
	}

	private static GameObject Child(string name, GameObject parent, bool active = true)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.SetActive(active);
		return child;
	}

	private static void Swatch(string name, Color color, GameObject window)
	{
		Child(name, window).AddComponent<Image>().color = color;
	}

	// An inactive plain box after the brick convention, with one BrickMeshData per quarter turn.
	private static GameObject PlaceholderBrick(int across, int along, int plates)
	{
		// The name comes from the height: 1 plate gives Plate, 3 gives Brick and anything else
		// gives Tall brick, so {1, 2, 6} becomes Tall brick 1x2.
		var kind = plates == 1 ? "Plate" : plates == 3 ? "Brick" : "Tall brick";
		var brick = new GameObject($"{kind} {across}x{along}");
		brick.SetActive(false);
		brick.AddComponent<MeshFilter>();
		brick.AddComponent<MeshRenderer>().material = new Material();
		brick.AddComponent<MeshCollider>();
		var data = brick.AddComponent<BrickData>();

		// Turns 1 and 3 swap the footprint. A 2x4 brick is 1 x 0.6 x 2 m at turns 0 and 2, and 2 x
		// 0.6 x 1 m at turns 1 and 3.
		for(var turn = 0; turn < 4; turn++)
		{
			var studsX = turn % 2 == 0 ? across : along;
			var studsZ = turn % 2 == 0 ? along : across;
			var size = new Vector3(studsX * stud, plates * plate, studsZ * stud);
			var meshData = brick.AddComponent<BrickMeshData>();
			meshData.renderMesh = Box(Vector3.zero, size);
			meshData.collisionMesh = Box(Vector3.zero, size);
			meshData.boundsMesh = Box(Vector3.zero, size);
			meshData.sizeM = size;
			meshData.sizeS = new Vector3(studsX, plates, studsZ);
			// Each stud column gets one cell of each kind. X cells span the whole height, D cells
			// the lowest plate, and U cells the plate-high layer just above the top; there are no
			// B cells.
			meshData.gridMeshes_X = Cells(studsX, studsZ, 0, size.y);
			meshData.gridMeshes_D = Cells(studsX, studsZ, 0, plate);
			meshData.gridMeshes_U = Cells(studsX, studsZ, size.y, size.y + plate);
			meshData.gridMeshes_B = new Mesh[0];
			// There are eight white vertex colours, one per box corner, and no coloured or
			// textured triangles.
			meshData.colorsRef = Enumerable.Repeat(new Color(1, 1, 1), 8).ToArray();
			meshData.trisRef = boxTris;
			meshData.vClrTrisRef = new int[0];
			meshData.vtClrTrisRef = new int[0];
		}

		// GetComponent returns the first BrickMeshData added, the one for turn 0, so the brick
		// starts unturned.
		var first = brick.GetComponent<BrickMeshData>();
		data.sizeM = first.sizeM;
		data.sizeS = first.sizeS;
		// The centroid is the middle of the box: for a 2x4 brick, (1, 0.6, 2) / 2 = (0.5, 0.3, 1).
		data.centroid = first.sizeM / 2;
		data.renderMesh = first.renderMesh;
		brick.GetComponent<MeshFilter>().mesh = first.renderMesh;
		brick.GetComponent<MeshCollider>().sharedMesh = first.collisionMesh;
		return brick;
	}

	// One cell per stud column, between the two heights.
	private static Mesh[] Cells(int studsX, int studsZ, float bottom, float top)
	{
		// Cell i sits in column i % studsX and row i / studsX. For studsX 2, cell 5 spans x 0.5 to
		// 1 and z 1 to 1.5.
		return Enumerable.Range(0, studsX * studsZ).Select(i => Box(new Vector3(i % studsX * stud, bottom, i / studsX * stud),
			new Vector3((i % studsX + 1) * stud, top, (i / studsX + 1) * stud))).ToArray();
	}

	private static Mesh Box(Vector3 min, Vector3 max)
	{
		var mesh = new Mesh();
		// Corners 0 to 3 lie at the bottom and 4 to 7 on top. Within each layer, i % 4 runs (min
		// x, min z), (max x, min z), (max x, max z), (min x, max z).
		mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i + 1) % 4 / 2 == 0 ? min.x : max.x, i / 4 == 0 ? min.y : max.y,
			i % 4 / 2 == 0 ? min.z : max.z)).ToArray();
		mesh.triangles = boxTris;
		return mesh;
	}

	/// <summary>
	/// Sets world values directly. Pitch turns about x and yaw about y; a positive pitch tips
	/// forward downward, so the start pose looks 45 degrees down.
	/// </summary>
	public void Look(float x, float y, float z, float pitch, float yaw)
	{
		Player.transform.position = new Vector3(x, y, z);
		Player.transform.localEulerAngles = new Vector3(pitch, yaw, 0);
	}

	// Runs one command and tells what the screen shows after it.
	public string Run(string command)
	{
		// Words are split on single spaces, so a doubled space leaves an empty word. Each word
		// after the first becomes a number or NaN, so numbers.Length counts words, not valid
		// numbers.
		var words = command.Trim().Split(' ');
		var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();

		// "look 0 2 -3 30 90" sets the pose and runs one frame. The same line with a doubled space
		// has six words, fails this count and falls through to being pressed as a button.
		if(words[0] == "look" && numbers.Length == 5)
		{
			Look(numbers[0], numbers[1], numbers[2], numbers[3], numbers[4]);
			Host.RunFrame();
		}
		else if(words[0] == "wait" && numbers.Length == 1)
		{
			// wait runs the frames and nothing else; a count of zero runs none.
			Frames((int)numbers[0]);
		}
		else if(words[0] == "click")
		{
			Click(string.Join(" ", words.Skip(1)));
			Host.RunFrame();
		}
		else if(words[0] == "hold" && numbers.Length > 1)
		{
			// This needs at least two words after hold. In "hold 5 Move -1", 5 is the frame count
			// and "Move -1" goes to Press, which holds Move at -1 for five frames; one more frame
			// runs after the release.
			Press(string.Join(" ", words.Skip(2)), (int)numbers[0]);
			Host.RunFrame();
		}
		else if(command.Trim().Length > 0)
		{
			// Any other non-empty line, such as "Pause Game", is pressed for one frame with no
			// extra frame afterwards. An empty line only reports the state.
			Press(command.Trim(), 1);
		}

		return State();
	}

	public void Frames(int count)
	{
		for(var i = 0; i < count; i++)
		{
			Host.RunFrame();
		}
	}

	// Holds a button for some frames, with the signed axis value that may end its name (+1, -1).
	private void Press(string button, int frames)
	{
		// The last word is read as an axis value only if it starts with + or - and parses. "Fire
		// +1" presses Fire at 1, while "Fire 1" presses a button named "Fire 1" at the default 1.
		var words = button.Split(' ');
		var axis = 1f;
		if("+-".Contains(words[^1][0]) && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out axis))
		{
			button = string.Join(" ", words.SkipLast(1));
		}

		Input.Press(button, axis);
		Frames(frames);
		Input.Release(button);
	}

	// A click on the random-colour toggle, or on a colour swatch while the paint window is open.
	public void Click(string widgetName)
	{
		// Find returns only objects that are active up their whole parent chain, so an unknown or
		// hidden name is ignored.
		var widget = GameObject.Find(widgetName);
		if(widget == null)
		{
			return;
		}

		var toggle = widget.GetComponent<Toggle>();
		if(toggle != null)
		{
			toggle.isOn = !toggle.isOn;
		}
		else if(widget.transform.parent.gameObject.name == "PaintSelector")
		{
			GUIs.PickColor(widget.GetComponent<Image>());
		}
	}

	/// <summary>
	/// Planted bricks are children of OctreeStruct's object, where AddToMeshTree parents them.
	/// Loose bricks stay under ObjsToRemove until OctreeStruct destroys them looseBrickLife seconds
	/// after spawnTime.
	/// </summary>
	public int PlantedCount => OctreeStruct.transform.childCount;
	public int LooseCount => ObjsToRemove.transform.childCount;

	// Tiles of the floor mesh; slots a round floor leaves empty have no triangles.
	public int FloorTiles
	{
		get
		{
			var tris = GameObject.Find("FloorMeshGO")?.GetComponent<MeshFilter>().mesh.triangles ?? new int[0];
			// The index list is taken in groups of six, and a group counts when its second index
			// is non-zero. Twelve indices whose second group is all zeros count as one tile; a
			// missing floor object counts as zero.
			return Enumerable.Range(0, tris.Length / 6).Count(t => tris[t * 6 + 1] != 0);
		}
	}

	public string State()
	{
		// The preview stays "none" while Building has no preview brick.
		var preview = "none";
		if(Building.brick != null)
		{
			var data = Building.brData;
			var c = data.color;
			// Alpha is appended only below 1, so a half-transparent red reads "(1, 0, 0)0.5".
			preview = $"{data.refBrick.name} at {Show(Building.brick.transform.position)} turn {data.rotationID} colour " +
			          Show(new Vector3(c.r, c.g, c.b)) + (c.a < 1 ? Number(c.a) : "");
		}

		// What the camera aims at, within reach of Remove and Recolor, and its colour.
		var aim = "nothing";
		var camera = Player.transform;
		// The ray reaches up to 10 m along the camera's forward and hits every layer except layer
		// 9.
		if(Physics.Raycast(new Ray(camera.position, camera.forward), out var hit, 10, ~(1 << 9)))
		{
			var target = hit.transform.gameObject;
			// A hit brick reports its BrickData colour; any other object hit reports its material
			// colour.
			var c = target.GetComponent<BrickData>()?.color ?? target.GetComponent<MeshRenderer>().material.color;
			aim = $"{target.tag} {Show(new Vector3(c.r, c.g, c.b))}";
		}

		// Active windows are listed in child order, or "none" when none is open.
		var windows = Enumerable.Range(0, GUIs.windows.transform.childCount).Select(i => GUIs.windows.transform.GetChild(i).gameObject)
			.Where(w => w.activeSelf).Select(w => w.name);
		return $"preview: {preview} | planted {PlantedCount}, loose {LooseCount} | aim: {aim} | error: \"{GUIs.brErrorText.text}\" | " +
		       $"windows: {string.Join(",", windows.DefaultIfEmpty("none"))} | build: {(GUIs.manualBuildIcon.activeSelf ? "manual" : "auto")}, " +
		       $"shift: {(GUIs.fullShiftIcon.activeSelf ? "full" : "default")} | floor: {FloorTiles} tiles" + (GUIs.gamePaused ? " | paused" : "");
	}

	private static string Show(Vector3 v)
	{
		return $"({Number(v.x)}, {Number(v.y)}, {Number(v.z)})";
	}

	private static string Number(float f)
	{
		// Invariant culture and at most two decimals: 0.333 shows as 0.33, 2 as 2 and -0.5 as
		// -0.5, matching the invariant parsing in Run.
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
