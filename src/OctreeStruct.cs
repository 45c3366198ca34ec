using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The brick grid (every planted brick's cells with their direction letters) and the build (the
// planted bricks with their bounds), each kept in an octree whose root grows to hold them.
public class OctreeStruct : MonoBehaviour
{
	public OctreeNode Octree;
	public OctreeNode Octree_Mesh;

	// Makes and recolours the planted copies.
	public Building building;

	// Seconds a loose brick lasts after its last touch.
	public float looseBrickLife = 10f;

	private const float rootSize = 16f;
	private const float plateHeight = 0.2f;
	private static readonly string[] shortDir = { "X", "D", "U", "B" };

	// The stored cells each kind of cell connects to by standing on them.
	private static readonly Dictionary<string, string> connectsTo = new Dictionary<string, string>
	{
		{ "X", "" }, { "D", "UB" }, { "U", "DB" }, { "B", "UDB" }
	};

	private GameObject objsToRemove;

	private void Start()
	{
		objsToRemove = GameObject.Find("ObjsToRemove");
	}

	private void Update()
	{
		for(var i = 0; i < objsToRemove.transform.childCount; i++)
		{
			var loose = objsToRemove.transform.GetChild(i).gameObject;
			if(Time.timeSinceLevelLoad - loose.GetComponent<BrickData>().spawnTime > looseBrickLife)
			{
				building.DestroyBrick(loose);
			}
		}
	}

	public void EnlargeBrGTree(Vector3 pos, Vector3 scale)
	{
		Octree = Enlarge(Octree, pos, scale);
	}

	public void EnlargeMeshTree(Vector3 pos, Vector3 scale)
	{
		Octree_Mesh = Enlarge(Octree_Mesh, pos, scale);
	}

	// Makes the root if there is none, then doubles it toward the brick until the brick's box,
	// with its stud layer above, lies inside; the old root becomes one of the new root's octants.
	private static OctreeNode Enlarge(OctreeNode root, Vector3 pos, Vector3 scale)
	{
		root = root ?? new OctreeNode(new Bounds(Vector3.zero, new Vector3(rootSize, rootSize, rootSize)));
		var max = pos + scale + new Vector3(0, plateHeight, 0);

		while(!Holds(root.bounds, pos, max))
		{
			var min = root.bounds.min;
			var size = root.bounds.size;
			bool downX = pos.x < min.x, downY = pos.y < min.y, downZ = pos.z < min.z;
			var newMin = new Vector3(downX ? min.x - size.x : min.x, downY ? min.y - size.y : min.y,
				downZ ? min.z - size.z : min.z);

			var grown = new OctreeNode(new Bounds(newMin + size, size * 2));
			grown.children[(downX ? 1 : 0) + (downY ? 2 : 0) + (downZ ? 4 : 0)] = root;
			root = grown;
		}

		return root;
	}

	public void AddToBrGridTree(OctreeNode node, Bounds bounds, string dir, Vector3 min, Vector3 size)
	{
		Insert(node, new OctreeEntry { bounds = bounds, dir = dir }, min, size);
	}

	// 0: the brick fits; 1: one of its X cells overlaps a planted X cell; 2: none of its cells
	// connects and its bottom is not on the floor.
	public int CheckBrGrid(Mesh[][] meshLists, string[] shortDir, Vector3 pos)
	{
		var connected = Mathf.Approximately(pos.y, 0);

		for(var i = 0; i < meshLists.Length; i++)
		{
			foreach(var mesh in meshLists[i])
			{
				var cell = new Bounds(mesh.bounds.center + pos, mesh.bounds.size);

				foreach(var entry in Near(Octree, cell).Select(f => f.entry))
				{
					if(shortDir[i] == "X" && entry.dir == "X" && Overlaps(cell, entry.bounds))
					{
						return 1;
					}

					connected |= connectsTo[shortDir[i]].Contains(entry.dir) && Holds(entry.bounds, cell.min, cell.max);
				}
			}
		}

		return connected ? 0 : 2;
	}

	// The planted brick: a copy of the preview at its place, with render meshes of its own.
	public void AddToMeshTree(GameObject brick, OctreeNode node, Bounds bounds, Vector3 min, Vector3 size)
	{
		var data = brick.GetComponent<BrickData>();
		var planted = building.CloneBrick(brick, brick.transform.position, data.color, data.rotationID);
		planted.tag = "BuildMeshGO";
		planted.transform.parent = transform;

		Insert(node, new OctreeEntry { bounds = bounds, brick = planted }, min, size);
	}

	// The bounds of the X cell that holds the point, or a Bounds of size zero.
	public Bounds GetBrick(OctreeNode tree, Vector3 point)
	{
		var cell = Near(tree, new Bounds(point, Vector3.zero)).Select(f => f.entry)
			.FirstOrDefault(e => e.dir == "X" && Holds(e.bounds, point, point));

		return cell?.bounds ?? new Bounds();
	}

	// The planted brick that holds the cell leaves the build and the grid, and becomes a loose
	// brick pushed with the force at the point.
	public void RemoveBrick(OctreeNode meshTree, Vector3 force, Vector3 point, Bounds cellBounds)
	{
		var (node, entry) = FindBrick(meshTree, cellBounds);
		if(node == null)
		{
			return;
		}

		node.entries.Remove(entry);
		var brick = entry.brick;
		var data = brick.GetComponent<BrickData>();
		var meshData = brick.GetComponents<BrickMeshData>()[data.rotationID];
		var pos = brick.transform.position;
		var meshLists = new[] { meshData.gridMeshes_X, meshData.gridMeshes_D, meshData.gridMeshes_U, meshData.gridMeshes_B };

		// Only its own cells: a neighbour's cell in the same place has another direction letter.
		for(var i = 0; i < meshLists.Length; i++)
		{
			foreach(var mesh in meshLists[i])
			{
				var cell = new Bounds(mesh.bounds.center + pos, mesh.bounds.size);
				var found = Near(Octree, cell).FirstOrDefault(f => f.entry.dir == shortDir[i] && Holds(f.entry.bounds, cell.min, cell.max));
				found.node?.entries.Remove(found.entry);
			}
		}

		brick.tag = "PhysicsBrick";
		brick.transform.parent = objsToRemove.transform;
		brick.AddComponent<Rigidbody>().AddForceAtPosition(force, point);
		data.spawnTime = Time.timeSinceLevelLoad;
	}

	public void RepaintBrick(OctreeNode meshTree, Vector3 point, Color color, Bounds cellBounds)
	{
		building.RecolorBrick(FindBrick(meshTree, cellBounds).entry?.brick, color);
	}

	private static (OctreeNode node, OctreeEntry entry) FindBrick(OctreeNode meshTree, Bounds cellBounds)
	{
		return Near(meshTree, cellBounds).FirstOrDefault(f => Holds(f.entry.bounds, cellBounds.min, cellBounds.max));
	}

	// Stores the entry at the deepest node that holds it whole, making the nodes on the way.
	private static void Insert(OctreeNode node, OctreeEntry entry, Vector3 min, Vector3 size)
	{
		var half = size / 2;

		for(var i = 0; i < 8; i++)
		{
			var octMin = min + new Vector3((i & 1) * half.x, (i >> 1 & 1) * half.y, (i >> 2 & 1) * half.z);
			var octant = new Bounds(octMin + half / 2, half);

			if(Holds(octant, entry.bounds.min, entry.bounds.max))
			{
				node.children[i] = node.children[i] ?? new OctreeNode(octant);
				Insert(node.children[i], entry, octMin, half);
				return;
			}
		}

		node.entries.Add(entry);
	}

	// Every entry of the nodes that reach the box; touching counts.
	private static IEnumerable<(OctreeNode node, OctreeEntry entry)> Near(OctreeNode node, Bounds box)
	{
		if(node == null || !box.max.IsGreaterOrEqual(node.bounds.min) || !box.min.IsLesserOrEqual(node.bounds.max))
		{
			yield break;
		}

		foreach(var entry in node.entries)
		{
			yield return (node, entry);
		}

		foreach(var found in node.children.SelectMany(child => Near(child, box)))
		{
			yield return found;
		}
	}

	private static bool Holds(Bounds outer, Vector3 min, Vector3 max)
	{
		return min.IsGreaterOrEqual(outer.min) && max.IsLesserOrEqual(outer.max);
	}

	// More than touching: on every axis each box reaches past the other's near side.
	private static bool Overlaps(Bounds a, Bounds b)
	{
		return Past(a.max.x, b.min.x) && Past(b.max.x, a.min.x) &&
		       Past(a.max.y, b.min.y) && Past(b.max.y, a.min.y) &&
		       Past(a.max.z, b.min.z) && Past(b.max.z, a.min.z);
	}

	private static bool Past(float high, float low)
	{
		return high > low && !Mathf.Approximately(high, low);
	}
}

// A node of an octree: its box, up to eight children made when needed, and the entries it holds.
public class OctreeNode
{
	public Bounds bounds;
	public readonly OctreeNode[] children = new OctreeNode[8];
	public readonly List<OctreeEntry> entries = new List<OctreeEntry>();

	public OctreeNode(Bounds bounds)
	{
		this.bounds = bounds;
	}
}

// A grid cell with its direction letter, or a planted brick with its bounds.
public class OctreeEntry
{
	public Bounds bounds;
	public string dir;
	public GameObject brick;
}
