/*
 * Builds a flat, tile-based floor mesh on a child object of "MapObjects" and keeps it centred on
 * the main camera's grid cell. Update rebuilds the mesh and its box collider only when the camera
 * changes cell, the tile size changes or the radius changes. Each rebuild raises chRadRel by one,
 * so the floor grows ring by ring until it reaches chRad. Start must run before Update, because
 * Update writes to the mesh, filter and collider that Start creates.
 */
using UnityEngine;

public class FloorGen : MonoBehaviour
{
    public bool squareGrid;
    public Material mat_Floor;
    /// <summary>
    /// Radius in tiles that is actually built. It grows by one after each rebuild and is capped at
    /// chRad.
    /// </summary>
    private float chRadRel;

    /// <summary>
    /// Values from the last rebuild, compared each frame to skip unchanged rebuilds.
    /// </summary>
    float chRad_prev, chSize_prev, chRadRel_prev;
    Vector2 plPosXZ_prev = new Vector2(0, 0);

    public float chRad = 5f;
    public float chSize = 512;
    private Mesh FloorMesh;
    private GameObject FloorMeshGO;
    private MeshFilter MF;
    private BoxCollider Col;
    private MeshRenderer MR;
    private GameObject mapobjs;

    // Start is called before the first frame update
    void Start()
    {
        FloorMesh = new Mesh();

        FloorMeshGO = new GameObject("FloorMeshGO");
        FloorMeshGO.isStatic = true;
        // GameObject.Find returns null if no "MapObjects" exists, and the parent assignment then
        // throws.
        mapobjs = GameObject.Find("MapObjects");
        FloorMeshGO.transform.parent = mapobjs.transform;

        FloorMeshGO.tag = "BrFloorPlane";

        MF = FloorMeshGO.AddComponent<MeshFilter>();
        Col = FloorMeshGO.AddComponent<BoxCollider>();
        MR = FloorMeshGO.AddComponent<MeshRenderer>();

        MF.mesh = FloorMesh;

        // Instantiate gives this floor its own material copy, so edits to it leave the mat_Floor
        // asset untouched.
        MR.material = Instantiate(mat_Floor);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F2))
        {
            chRad = Mathf.Clamp(chRad + 1, 0, 15);
        }
        else if (Input.GetKeyDown(KeyCode.F1))
        {
            chRad = Mathf.Clamp(chRad - 1, 0, 15);
        }

        // If chRad was lowered, this shrinks the built radius at once and forces a rebuild.
        chRadRel = Mathf.Clamp(chRadRel, 0, chRad);
        // Snaps the tile size down to a multiple of 16 within 32..1024; for example, 500 becomes
        // 496.
        chSize = Mathf.Clamp(Mathf.Floor(chSize / 16f) * 16f, 32, 1024);

        // Takes the corner of the camera's cell; x=1300 with chSize 512 gives 1024.
        float plX = Mathf.Floor(Camera.main.transform.position.x / chSize) * chSize;
        float plZ = Mathf.Floor(Camera.main.transform.position.z / chSize) * chSize;

        var plPosXZ = new Vector2(plX, plZ);

        if (
            chRadRel_prev == chRadRel &&
            chRad_prev == chRad &&
            chSize_prev == chSize &&
            plPosXZ_prev == plPosXZ)
        {
            return;
        }

        float floorRadius = chRadRel * chSize;
        // With chRadRel 2 and chSize 512, floorRadius is 1024, floorWidth is 2560 and there are 25
        // tiles.
        float floorWidth = (chRadRel + chRadRel + 1) * chSize;

        int tilecount = (int)Mathf.Pow(chRadRel + chRadRel + 1, 2);

        // Each tile's UVs span 0..2*chSize, so the texture repeats twice per world unit under
        // repeat wrapping.
        float UVSc = chSize * 2;

        int vertsCount = tilecount * 4;
        Vector3[] veVectors = new Vector3[vertsCount];
        Vector2[] uvVectors = new Vector2[vertsCount];
        Vector4[] TanVectors = new Vector4[vertsCount];
        Vector3[] NormVectors = new Vector3[vertsCount];

        // Arrays are sized for the full square even when circular skipping fills fewer tiles.
        int[] triangles = new int[tilecount * 6];

        int vertIndex = 0;
        int uvIndex = 0;
        int triIndex = 0;
        int tanIndex = 0;

        // Both loops run 2*chRadRel+1 times, offsetting from the camera cell corner by whole
        // tiles.
        for (float h = -floorRadius; h <= floorRadius; h += chSize)
        {
            for (float w = -floorRadius; w <= floorRadius; w += chSize)
            {
                float posx = plX + w;
                float posz = plZ + h;

                if (!squareGrid)
                {
                    // Circular mode keeps only tiles whose corner lies within floorRadius of the
                    // camera cell corner.
                    if (Vector2.Distance(new Vector2(posx, posz), plPosXZ) > floorRadius)
                    {
                        continue;
                    }
                }

                veVectors[vertIndex] = new Vector3(posx, 0, posz);
                veVectors[vertIndex + 1] = new Vector3(posx, 0, posz + chSize);
                veVectors[vertIndex + 2] = new Vector3(posx + chSize, 0, posz + chSize);
                veVectors[vertIndex + 3] = new Vector3(posx + chSize, 0, posz);

                uvVectors[uvIndex] = new Vector2(0, 0);
                uvVectors[uvIndex + 1] = new Vector2(0, UVSc);
                uvVectors[uvIndex + 2] = new Vector2(UVSc, UVSc);
                uvVectors[uvIndex + 3] = new Vector2(UVSc, 0);

                NormVectors[vertIndex] = new Vector3(0, 1, 0);
                NormVectors[vertIndex + 1] = new Vector3(0, 1, 0);
                NormVectors[vertIndex + 2] = new Vector3(0, 1, 0);
                NormVectors[vertIndex + 3] = new Vector3(0, 1, 0);

                // A w of -1 sets the bitangent sign used by normal mapping.
                TanVectors[tanIndex] = new Vector4(1, 0, 0, -1);
                TanVectors[tanIndex + 1] = new Vector4(1, 0, 0, -1);
                TanVectors[tanIndex + 2] = new Vector4(1, 0, 0, -1);
                TanVectors[tanIndex + 3] = new Vector4(1, 0, 0, -1);

                // The two triangles are wound clockwise seen from above, so they face up along the
                // +Y normals.
                triangles[triIndex] = vertIndex;
                triangles[triIndex + 1] = vertIndex + 1;
                triangles[triIndex + 2] = vertIndex + 2;
                triangles[triIndex + 3] = vertIndex;
                triangles[triIndex + 4] = vertIndex + 2;
                triangles[triIndex + 5] = vertIndex + 3;

                vertIndex += 4;
                uvIndex += 4;
                tanIndex += 4;
                triIndex += 6;
            }
        }

        FloorMesh.Clear();
        FloorMesh.MarkDynamic();

        FloorMesh.vertices = veVectors;
        FloorMesh.uv = uvVectors;
        FloorMesh.triangles = triangles;
        FloorMesh.normals = NormVectors;
        FloorMesh.RecalculateBounds();
        FloorMesh.tangents = TanVectors;

        MF.mesh = FloorMesh;

        // The collider stays square in both modes; its centre at -0.5 puts its top face at y=0.
        Col.size = new Vector3(floorWidth, 1, floorWidth);
        Col.center = new Vector3(plX + chSize / 2, -0.5f, plZ + chSize / 2);

        chRadRel_prev = chRadRel;
        chRad_prev = chRad;
        chSize_prev = chSize;
        plPosXZ_prev = plPosXZ;

        // Raising the radius here makes the next frame differ from the stored values, so growth
        // continues until the clamp stops it.
        chRadRel += 1;
    }
}
