using UnityEngine;

// A brick's build data: what it is, how it is turned and coloured, and where it was placed.
public class BrickData : MonoBehaviour
{
	public Color color;
	public GameObject refBrick;
	public int rotationID;
	// Size in metres, and in studs and plates.
	public Vector3 sizeM;
	public Vector3 sizeS;
	// Turning point, from the brick's origin.
	public Vector3 centroid;
	public Vector3 position;
	public float spawnTime;
	public Mesh renderMesh;
}
