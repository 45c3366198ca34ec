using UnityEngine;

// A brick's meshes and grid cells for one quarter turn; a brick holds four, turns 0-3 in order.
public class BrickMeshData : MonoBehaviour
{
	public Mesh renderMesh;
	public Mesh collisionMesh;
	public Vector3 sizeM;
	public Vector3 sizeS;

	// Grid cells, local to the brick: X the space it fills, D its sockets, U its studs, B both ways.
	public Mesh[] gridMeshes_X;
	public Mesh[] gridMeshes_D;
	public Mesh[] gridMeshes_U;
	public Mesh[] gridMeshes_B;
	public Mesh boundsMesh;

	// Vertex colours (white takes the brick colour) and the triangles of the opaque, coloured and
	// textured parts.
	public Color[] colorsRef;
	public int[] trisRef;
	public int[] vClrTrisRef;
	public int[] vtClrTrisRef;
}
