/*
 * Drives the building controls of the example scene by named commands and checks the state line
 * each run returns, along with the preview brick's position, turn, colour and meshes. Each fact
 * starts from a new scene whose floor has already grown for ten frames. Look or AimAt moves the
 * camera before any command that depends on where it points. The assertions show a horizontal step
 * of half a unit, a brick height of 0.6 and a plate height of 0.2.
 */
using UnityEngine;
using Xunit;

public class BuildingTests : SceneTest
{
	[Fact]
	public void FloorGrowsARingAFrameFollowsTheCameraAndResizes()
	{
		// Round floor of radius 5: the tiles within 5 tiles of the centre.
		Assert.Contains("floor: 81 tiles", Run("wait 1"));
		var floor = GameObject.Find("FloorMeshGO");
		Assert.Equal("BrFloorPlane", floor.tag);
		var collider = floor.GetComponent<BoxCollider>();
		// The box's top face, its centre y plus half its height, must sit at y = 0 to four decimal
		// places.
		Assert.Equal(0, collider.center.y + collider.size.y / 2, 4);

		Scene.FloorGen.squareGrid = true;
		// With the square grid, F2 gives 11 × 11 = 121 tiles, the next frame grows it to 13 × 13 =
		// 169, and a further frame leaves it there, so the ring is added once.
		Assert.Contains("floor: 121 tiles", Run("F2"));
		Assert.Contains("floor: 169 tiles", Run("wait 1"));
		Assert.Contains("floor: 169 tiles", Run("wait 1"));
		// Two F1 presses take the floor back to the round 81 tiles.
		Assert.Contains("floor: 81 tiles", Run("F1", "F1"));

		// After one frame the floor collider has followed the camera to x = 600; its centre lands
		// on 768, not on the camera's own x.
		Scene.Look(600, 2, 0, 45, 0);
		Run("wait 1");
		Assert.Equal(768, collider.center.x);
	}

	[Fact]
	public void SpawnPutsTheCategorysBrickAtTheAimTurnedToTheFacingInTheCurrentColour()
	{
		// With the camera's default aim, the first spawn lands at the origin, turn 0, in red.
		Assert.Contains("preview: Brick 1x1 at (0, 0, 0) turn 0 colour (1, 0, 0)", Run("Get Brick Cat 1"));
		AssertColor(new Color(1, 0, 0), Preview);

		// From x = -1.9, with yaw 90 and a 45° pitch from 2 units up, the camera aims at about
		// (0.1, 0.1); the spawn snaps to the origin and takes turn 1 from the facing.
		Scene.Look(-1.9f, 2, 0.1f, 45, 90);
		Assert.Contains("preview: Plate 1x1 at (0, 0, 0) turn 1", Run("Get Brick Cat 2"));
	}

	[Fact]
	public void CycleReplacesThePreviewAtTheSamePlaceAndTurnWrappingAtBothEnds()
	{
		// The wait lets the turn finish before cycling, as the rotate fact shows it takes two
		// frames.
		Run("Get Brick Cat 1", "Shift Brick X +1", "Rotate Brick CW", "wait 3");
		var old = Preview.GetComponents<BrickMeshData>();
		// Cycling up to 1x2 keeps the position (0.5, 0, 0) and turn 1.
		Assert.Contains("Brick 1x2 at (0.5, 0, 0) turn 1", Run("Cycle Brick Up"));
		// The replaced preview's mesh copies go with it; the shared collision meshes stay.
		Assert.All(old, meshData => Assert.True(meshData.renderMesh == null && meshData.collisionMesh != null));
		Assert.Contains("Brick 1x1 at (0.5, 0, 0) turn 1", Run("Cycle Brick Down"));
		// Down from 1x1 wraps round to 2x4 and then reaches 2x2, so the order going up is 2x2,
		// 2x4, 1x1, 1x2.
		Assert.Contains("Brick 2x4", Run("Cycle Brick Down"));
		Assert.Contains("Brick 2x2", Run("Cycle Brick Down"));
		// The scroll wheel steps like the cycle commands: +1 goes up (2x2 to 2x4) and -1 goes down
		// (1x1 to 2x4).
		Assert.Contains("Brick 2x4", Run("Mouse ScrollWheel +1"));
		Assert.Contains("Brick 1x1", Run("Cycle Brick Up"));
		Assert.Contains("Brick 2x4", Run("Mouse ScrollWheel -1"));
		// The category keeps its brick for the next spawn.
		Assert.Contains("Brick 2x4 at (0, 0, 0) turn 0", Run("Get Brick Cat 1"));
	}

	[Fact]
	public void MoveTakesThePreviewToTheAimOrAStepAlongAnAxisRepeatingWhenHeld()
	{
		Run("Get Brick Cat 1");
		AimAt(2.1f, 1.1f);
		// The aimed point (2.1, 1.1) snaps to (2, 0, 1); the shifts then step 0.5 in x, a brick
		// height of 0.6 up in y and 0.5 back in z.
		Assert.Contains("at (2, 0, 1)", Run("Fire1"));
		Assert.Contains("at (2.5, 0, 1)", Run("Shift Brick X +1"));
		Assert.Contains("at (2.5, 0.6, 1)", Run("Shift Brick Y +1"));
		Assert.Contains("at (2.5, 0.6, 0.5)", Run("Shift Brick Z -1"));
		// A plate step takes 0.6 to 0.8; the hold that follows adds three half-unit steps in x,
		// 2.5 + 3 × 0.5 = 4.
		Assert.Contains("at (2.5, 0.8, 0.5)", Run("Plate-Shift Up"));
		// Held for 10 frames: a step on the press, then one each time the 4-frame cooldown passes.
		Assert.Contains("at (4, 0.8, 0.5)", Run("hold 10 Shift Brick X +1"));
	}

	/// <summary>
	/// Each row gives the yaw in degrees and the expected steps for X +1 (right) and Z +1
	/// (forward). At yaw 0, right is +x and forward is +z; each further 90° turns both, so at 90
	/// right becomes -z and forward becomes +x.
	/// </summary>
	[Theory]
	[InlineData(0, 0.5f, 0, 0, 0.5f)]
	[InlineData(90, 0, -0.5f, 0.5f, 0)]
	[InlineData(180, -0.5f, 0, 0, -0.5f)]
	[InlineData(270, 0, 0.5f, -0.5f, 0)]
	public void ShiftsFollowThePlayersFacing(float yaw, float rightX, float rightZ, float forwardX, float forwardZ)
	{
		Run("Get Brick Cat 1");
		Scene.Look(0, 2, 0, 45, yaw);
		// A frame passes under the new view before the start position is read.
		Run("wait 1");
		var start = Preview.transform.position;
		Run("Shift Brick X +1");
		AssertAt(start + new Vector3(rightX, 0, rightZ), Preview);
		Run("Shift Brick Z +1");
		AssertAt(start + new Vector3(rightX + forwardX, 0, rightZ + forwardZ), Preview);
	}

	[Fact]
	public void YSnapsUpOntoTheNextLayerAndShiftsKeepPlateSteps()
	{
		// A category 3 brick is 0.6 high, and at turn 0 its footprint is 0.5 in x by 2 in z, so
		// the aim below falls on its top.
		PlantAt(0.1f, 0.1f, "Get Brick Cat 3");
		AimAt(0.3f, 1.3f, 0.6f);
		// A hit on a brick's top lands on it, not in it.
		Assert.Contains("at (0, 0.6, 1)", Run("Fire1"));
		// From 0.6, a plate step gives 0.8 and a brick step gives 1.4; a plate step down gives
		// 1.2, not a multiple of 0.6.
		Assert.Contains("at (0, 0.8, 1)", Run("Plate-Shift Up"));
		Assert.Contains("at (0, 1.4, 1)", Run("Shift Brick Y +1"));
		Assert.Contains("at (0, 1.2, 1)", Run("Plate-Shift Down"));
	}

	[Fact]
	public void AutoBuildMovesThePreviewToTheAimEveryFrame()
	{
		Run("Get Brick Cat 1");
		// In auto mode one frame moves the preview to the aimed (3.1, 2.1), snapped to (3, 0, 2),
		// and a shift does not move it off that point.
		Assert.Contains("build: auto", Run("Toggle Build Method"));
		AimAt(3.1f, 2.1f);
		Assert.Contains("at (3, 0, 2)", Run("wait 1"));
		Assert.Contains("at (3, 0, 2)", Run("Shift Brick X +1"));
		Assert.Contains("build: manual", Run("Toggle Build Method"));
	}

	[Fact]
	public void FullShiftStepsByTheBrickOnATapAndBackAfterALongHold()
	{
		// Category 3 is 2 long in z at turn 0, so a full shift steps 2 and a default shift steps
		// 0.5, from 2 to 2.5.
		Run("Get Brick Cat 3");
		Assert.Contains("shift: full", Run("Toggle Full-Shift"));
		Assert.Contains("at (0, 0, 2)", Run("Shift Brick Z +1"));
		Assert.Contains("shift: default", Run("Toggle Full-Shift"));
		Assert.Contains("at (0, 0, 2.5)", Run("Shift Brick Z +1"));
		// A hold over 0.5 s is full-shift only while held.
		Assert.Contains("shift: default", Run("hold 40 Toggle Full-Shift"));
		// Once the hold ends the step is 0.5 again, 2.5 to 3.
		Assert.Contains("at (0, 0, 3)", Run("Shift Brick Z +1"));
	}

	[Fact]
	public void RotateSwingsThenTakesTheNextQuarterTurnsModelAndSizes()
	{
		// Rotating hides the preview at once and shows it again, turned, two frames later.
		Run("Get Brick Cat 3", "Rotate Brick CW");
		Assert.False(Preview.activeSelf);
		Assert.Contains("turn 1", Run("wait 2"));
		Assert.True(Preview.activeSelf);
		// The turned footprint swaps x and z to 2 by 0.5, and the filter shows the render mesh of
		// the second mesh data.
		Assert.True(new Vector3(2, 0.6f, 0.5f) == Scene.Building.brData.sizeM);
		Assert.Same(Preview.GetComponents<BrickMeshData>()[1].renderMesh, Preview.GetComponent<MeshFilter>().mesh);

		Assert.Contains("turn 0", Run("Rotate Brick CCW", "wait 2"));
		// Turns wrap both ways: CCW from 0 gives 3 and CW from 3 gives 0.
		Assert.Contains("turn 3", Run("Rotate Brick CCW", "wait 2"));
		Assert.Contains("turn 0", Run("Rotate Brick CW", "wait 2"));
	}

	[Fact]
	public void CancelRemovesThePreviewAndStopsBuildingUntilTheNextSpawn()
	{
		Run("Get Brick Cat 1");
		Assert.Contains("preview: none", Run("Cancel Brick"));
		// With no preview, planting and shifting do nothing until a new spawn brings one back.
		Assert.Contains("planted 0", Run("Plant Brick", "Shift Brick X +1"));
		Assert.Contains("preview: Brick 1x1", Run("Get Brick Cat 1"));
	}
}
