// Stand-in for the Unity engine, written from the game's callers: meshes, rendering components,
// colliders and raycasts, input and time. It lets the scripts run; there is no renderer and no
// physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] verts = new Vector3[0];
		private Vector2[] uvs = new Vector2[0];
		private Vector3[] norms = new Vector3[0];
		private Vector4[] tans = new Vector4[0];
		private Color[] cols = new Color[0];
		private List<int[]> submeshes = new List<int[]> { new int[0] };

		public Bounds bounds { get; private set; }

		// Arrays are handed out and taken as copies.
		public Vector3[] vertices
		{
			get => (Vector3[])verts.Clone();
			set
			{
				verts = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
		public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
		public Vector4[] tangents { get => (Vector4[])tans.Clone(); set => tans = (Vector4[])value.Clone(); }
		public Color[] colors { get => (Color[])cols.Clone(); set => cols = (Color[])value.Clone(); }

		public int[] triangles
		{
			get => submeshes.SelectMany(t => t).ToArray();
			set
			{
				subMeshCount = 1;
				SetTriangles(value, 0);
			}
		}

		public int subMeshCount
		{
			get => submeshes.Count;
			set => submeshes = Enumerable.Range(0, value).Select(i => i < submeshes.Count ? submeshes[i] : new int[0]).ToList();
		}

		public void SetTriangles(int[] tris, int submesh)
		{
			// A new list, so a copy made by Instantiate keeps its own triangles.
			submeshes = submeshes.ToList();
			submeshes[submesh] = (int[])tris.Clone();
		}

		public void Clear()
		{
			verts = new Vector3[0];
			uvs = new Vector2[0];
			norms = new Vector3[0];
			tans = new Vector4[0];
			cols = new Color[0];
			submeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		public void MarkDynamic()
		{
		}

		public void RecalculateBounds()
		{
			if(verts.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			var min = new Vector3(verts.Min(v => v.x), verts.Min(v => v.y), verts.Min(v => v.z));
			var max = new Vector3(verts.Max(v => v.x), verts.Max(v => v.y), verts.Max(v => v.z));
			bounds = new Bounds((min + max) / 2, max - min);
		}
	}

	public class Material : Object
	{
		public Color color = new Color(1, 1, 1);
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshRenderer : Component
	{
		public Material material;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;

		// The box the collider fills in the world.
		internal abstract Bounds? WorldBox { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Bounds? WorldBox => new Bounds(center + transform.position, size);
	}

	// Collides as its mesh's bounds at its object's position (bricks never turn their transform).
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds? WorldBox => sharedMesh == null ? null : new Bounds(sharedMesh.bounds.center + transform.position, sharedMesh.bounds.size);
	}

	// No physics engine: a push is only recorded.
	public class Rigidbody : Component
	{
		public Vector3 lastForce;
		public Vector3 lastForcePosition;

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			lastForce = force;
			lastForcePosition = position;
		}
	}

	public class Camera : Behaviour
	{
		// The camera on the active object tagged MainCamera.
		public static Camera main => Host.objects.Where(o => o.tag == "MainCamera" && o.ActiveInHierarchy)
			.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Transform transform;
	}

	public static class Physics
	{
		// The nearest collider the ray enters within the distance, among enabled colliders on active
		// objects whose layer the mask lets through.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach(var collider in Host.objects.Where(o => o.ActiveInHierarchy && (layerMask & (1 << o.layer)) != 0)
				.SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled))
			{
				var box = collider.WorldBox;
				if(box != null && Enter(ray, box.Value, out var distance, out var point) && distance <= maxDistance &&
				   distance < hit.distance)
				{
					hit = new RaycastHit { point = point, distance = distance, transform = collider.transform };
				}
			}
			return hit.transform != null;
		}

		// Where the ray enters the box from outside (slab test); the point lies on the face it enters.
		private static bool Enter(Ray ray, Bounds box, out float distance, out Vector3 point)
		{
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { box.min.x, box.min.y, box.min.z };
			float[] max = { box.max.x, box.max.y, box.max.z };
			float near = float.MinValue, far = float.MaxValue;
			var axis = 0;
			var face = 0f;
			for(var i = 0; i < 3; i++)
			{
				if(d[i] == 0)
				{
					if(o[i] < min[i] || o[i] > max[i])
					{
						distance = 0;
						point = default;
						return false;
					}
					continue;
				}
				var t1 = (min[i] - o[i]) / d[i];
				var t2 = (max[i] - o[i]) / d[i];
				if(Math.Min(t1, t2) > near)
				{
					near = Math.Min(t1, t2);
					axis = i;
					face = t1 < t2 ? min[i] : max[i];
				}
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			var p = new[] { o[0] + d[0] * near, o[1] + d[1] * near, o[2] + d[2] * near };
			p[axis] = face;
			point = new Vector3(p[0], p[1], p[2]);
			return near >= 0 && near <= far;
		}
	}

	public enum KeyCode
	{
		F1,
		F2
	}

	public static class Input
	{
		internal class Button
		{
			public int pressedFrame = -1;
			public float axis;
		}

		internal static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

		// For the host (not Unity API): press a named button and hold it, with an axis value.
		public static void Press(string name, float axis = 1)
		{
			buttons[name] = new Button { pressedFrame = Host.frame + 1, axis = axis };
		}

		public static void Release(string name)
		{
			buttons.Remove(name);
		}

		public static bool anyKey => buttons.Count > 0;
		public static bool anyKeyDown => buttons.Values.Any(b => b.pressedFrame == Host.frame);

		public static bool GetButton(string name) => buttons.ContainsKey(name);
		public static bool GetButtonDown(string name) => buttons.TryGetValue(name, out var b) && b.pressedFrame == Host.frame;
		public static float GetAxis(string name) => buttons.TryGetValue(name, out var b) ? b.axis : 0;
		public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
	}

	public static class Time
	{
		public static float timeSinceLevelLoad { get; internal set; }
	}
}
