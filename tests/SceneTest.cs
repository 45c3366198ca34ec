using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Tests drive the example's scene with its own commands, a frame each.
public abstract class SceneTest
{
	protected readonly ExampleScene Scene = new ExampleScene();

	// The floor grows to its full radius in the first frames.
	protected SceneTest()
	{
		Scene.Frames(10);
	}

	protected GameObject Preview => Scene.Building.brick;

	protected string Run(params string[] commands)
	{
		var state = "";
		foreach(var command in commands)
		{
			state = Scene.Run(command);
		}
		return state;
	}

	// Aims the camera down at a point on a surface at the height.
	protected void AimAt(float x, float z, float height = 0)
	{
		Scene.Look(x, height + 2, z - 2, 45, 0);
	}

	// Spawns the category's brick at the aimed point and plants it.
	protected string PlantAt(float x, float z, string category = "Get Brick Cat 1", float height = 0)
	{
		AimAt(x, z, height);
		return Run(category, "Plant Brick");
	}

	protected GameObject Planted(int index)
	{
		return Scene.OctreeStruct.transform.GetChild(index).gameObject;
	}

	protected GameObject LooseBrick()
	{
		return Scene.ObjsToRemove.transform.GetChild(0).gameObject;
	}

	protected static void AssertAt(Vector3 expected, GameObject obj)
	{
		var p = obj.transform.position;
		Assert.True(expected == p, $"expected ({expected.x}, {expected.y}, {expected.z}), got ({p.x}, {p.y}, {p.z})");
	}

	protected static void AssertColor(Color expected, GameObject brick)
	{
		Assert.True(expected == brick.GetComponent<BrickData>().color);
		Assert.All(brick.GetComponent<MeshFilter>().mesh.colors, c => Assert.True(expected == c));
	}
}
