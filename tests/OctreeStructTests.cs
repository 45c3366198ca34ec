/*
 * Plants, removes and recolours bricks in the example scene. It checks the planted children under
 * the octree object, the loose bricks under the removal object, their tags, colours, forces and
 * meshes, and the octrees' bounds. Each fact aims with Look or AimAt, runs commands, and reads the
 * planted and loose counts or the error from the state line.
 */
using UnityEngine;
using Xunit;

public class OctreeStructTests : SceneTest
{
	[Fact]
	public void PlantAddsASolidAimableBrick()
	{
		Assert.Contains("planted 1", PlantAt(0.1f, 0.1f));
		var planted = Planted(0);
		Assert.Equal("BuildMeshGO", planted.tag);
		AssertAt(Vector3.zero, planted);

		var camera = Scene.Player.transform;
		// A ray from the player camera along its facing, 10 units long and open to all layers,
		// hits the planted brick's collider.
		Assert.True(Physics.Raycast(new Ray(camera.position, camera.forward), out var hit, 10, ~0));
		Assert.Same(planted.transform, hit.transform);
	}

	[Fact]
	public void FitRules()
	{
		Assert.Contains("planted 1", PlantAt(0.1f, 0.1f));
		// The preview still sits where the brick was planted, so a second plant there is refused.
		Assert.Contains("error: \"Blocked by another brick\"", Run("Plant Brick"));
		// On the studs, half a brick over.
		Assert.Contains("planted 2", Run("Shift Brick Y +1", "Cycle Brick Up", "Shift Brick Z -1", "Plant Brick"));
		// Touching the first brick's side only.
		Assert.Contains("error: \"Nothing to connect to\"", Run("Shift Brick X +1", "Shift Brick Z +1", "Shift Brick Y -1", "Plate-Shift Up", "Plant Brick"));
		// One plate step lower, the same brick is accepted.
		Assert.Contains("planted 3", Run("Plate-Shift Down", "Plant Brick"));
	}

	[Fact]
	public void RemoveTakesTheAimedBrickOutAndPushesItAway()
	{
		PlantAt(0.1f, 0.1f);
		// A level view from (0.25, 0.3, -3) toward +z aims at the side of the brick at the origin.
		Scene.Look(0.25f, 0.3f, -3, 0, 0);
		Assert.Contains("planted 0, loose 1", Run("Remove Brick"));
		var brick = LooseBrick();
		Assert.Equal("PhysicsBrick", brick.tag);
		// The push points along the view, 80 units in z.
		Assert.True(new Vector3(0, 0, 80) == brick.GetComponent<Rigidbody>().lastForce);
		// Its place is free.
		Assert.Contains("planted 1", Run("Plant Brick"));
	}

	[Fact]
	public void ARemovedBricksPlaceTakesANewBrickWhileTheBrickAboveKeepsItsCells()
	{
		PlantAt(0.1f, 0.1f);
		Run("Shift Brick Y +1", "Plant Brick");
		Scene.Look(0.25f, 0.3f, -3, 0, 0);
		Run("Remove Brick");
		// A plate in the removed brick's place, held by the sockets of the brick above alone.
		Assert.Contains("Plate 1x1 at (0, 0.4, 0)", Run("Get Brick Cat 2", "Plate-Shift Down"));
		Assert.Contains("planted 2", Run("Plant Brick"));
		// Two more plate steps down put the plate on the floor at y = 0. One brick step up, at
		// 0.6, meets the cells the upper brick kept, and one more, at 1.2, sits on that brick's
		// top.
		Assert.Contains("planted 3", Run("Plate-Shift Down", "Plate-Shift Down", "Plant Brick"));
		Assert.Contains("error: \"Blocked by another brick\"", Run("Shift Brick Y +1", "Plant Brick"));
		Assert.Contains("planted 4", Run("Shift Brick Y +1", "Plant Brick"));
	}

	[Fact]
	public void TheTreesGrowForBricksFarFromTheOrigin()
	{
		Assert.Contains("planted 1", PlantAt(60.1f, 70.1f));
		Assert.Contains("planted 2", PlantAt(-50.1f, -40.1f));
		// Four doublings take the size from 16 through 32, 64 and 128 to 256.
		var octree = Scene.OctreeStruct.Octree;
		// Doubled toward each brick from 16: up three times, then down once.
		Assert.Equal(256, octree.bounds.size.x);
		Assert.Equal(256, Scene.OctreeStruct.Octree_Mesh.bounds.size.x);
		// Looking up a point inside the far brick returns its box, centred half a brick in from
		// its corner at 60; a point where no brick lies returns a box of zero size.
		Assert.Equal(60.25f, Scene.OctreeStruct.GetBrick(octree, new Vector3(60.25f, 0.3f, 70.25f)).center.x, 3);
		Assert.True(Vector3.zero == Scene.OctreeStruct.GetBrick(octree, new Vector3(10.25f, 0.3f, 10.25f)).size);
		// The preview still sits where the second brick was planted.
		Assert.Contains("error: \"Blocked by another brick\"", Run("Plant Brick"));
	}

	[Fact]
	public void RepaintColoursTheAimedBrickAloneLooseBricksAndTheFloor()
	{
		PlantAt(0.1f, 0.1f);
		PlantAt(1.1f, 0.1f);
		Run("Open PaintGUI", "click Blue");
		// The aim falls on the first brick's top at height 0.6, so only that brick turns blue.
		AimAt(0.25f, 0.25f, 0.6f);
		Run("Recolor Brick");
		AssertColor(new Color(0, 0, 1), Planted(0));
		AssertColor(new Color(1, 0, 0), Planted(1));

		// Picking a swatch changes only the current colour, not bricks already planted.
		Run("click Green");
		AssertColor(new Color(0, 0, 1), Planted(0));
		Scene.Look(1.25f, 0.3f, -3, 0, 0);
		Run("Remove Brick", "Recolor Brick");
		AssertColor(new Color(0, 1, 0), LooseBrick());

		// Aimed at bare floor, the recolour goes to the floor material's colour.
		AimAt(5.1f, 5.1f);
		Run("Recolor Brick");
		Assert.True(new Color(0, 1, 0) == GameObject.Find("FloorMeshGO").GetComponent<MeshRenderer>().material.color);
	}

	[Fact]
	public void ALooseBrickIsPushedWhenAimedAtAndGoesTenSecondsAfterItsLastTouch()
	{
		PlantAt(0.1f, 0.1f);
		Scene.Look(0.25f, 0.3f, -3, 0, 0);
		Run("Remove Brick", "wait 300");
		var brick = LooseBrick();
		// The recorded force is cleared so that the next check shows a new push on the loose
		// brick.
		brick.GetComponent<Rigidbody>().lastForce = Vector3.zero;
		Run("Remove Brick");
		Assert.True(new Vector3(0, 0, 80) == brick.GetComponent<Rigidbody>().lastForce);
		// The last touch came after the 300-frame wait; 540 frames later the brick remains, and 70
		// more remove it together with its meshes.
		Assert.Contains("loose 1", Run("wait 540"));
		var renderMesh = brick.GetComponent<MeshFilter>().mesh;
		var collisionMesh = brick.GetComponent<MeshCollider>().sharedMesh;
		Assert.Contains("loose 0", Run("wait 70"));
		Assert.True(brick == null);
		// Its own mesh copies go with it.
		Assert.True(renderMesh == null && collisionMesh == null);
	}
}
