/*
 * Rebuilds a closed textured ring mesh every frame, with an inner and outer vertex at each of
 * segments steps around 360 degrees. The v coordinate scrolls between startTXCoord and endTXCoord
 * at TXAnimateSpeed. When timeToVisible is positive, each enable restarts alpha at 0, and Update
 * raises it to full over that many seconds.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TexturedAnimatedCircleRenderer : MonoBehaviour {

    public Color color = Color.white;
    private MeshRenderer meshRenderer;
    private MeshFilter meshFilter;
    Mesh mesh;
    Vector3[] vertices;
    Color32[] colors;
    Vector2[] uvs;
    /// <summary>
    /// Each segment forms two triangles from its inner and outer vertices (0, 1) and the next
    /// segment's (2, 3).
    /// </summary>
    int[] segmentTriangleIndexes = { 0, 1, 2, 1, 3, 2 };
    int[] triangles;
    public int segments;
    public float ringSize;
    public float ringWidth;
    public float timeToVisible;
    float currentAlpha;

    public float startTXCoord;
    public float endTXCoord;
    public float TXAnimateSpeed;
    public float currentTXCoord;

    public bool createOnStart;

    // Use this for initialization
    void Start () {
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter = GetComponent<MeshFilter>();
        mesh = new Mesh();
        mesh.MarkDynamic();
        if (createOnStart) {
            CreateMesh();
        }
    }

    void CreateTempArrays() {
        int segs = segments;
        vertices = new Vector3[segs * 2];
        colors = new Color32[vertices.Length];
        uvs = new Vector2[vertices.Length];
        triangles = new int[segs * 2 * 3];
    }

    public void OnEnable() {
        
        if(timeToVisible > 0) {
            currentAlpha = 0f;
            var col = Color;
            col.a = currentAlpha;
            Color = col;
        }
        
    }
	
	// Update is called once per frame
	void Update () {


        if (timeToVisible > 0 && currentAlpha < 1f) {
            // Alpha grows by deltaTime / timeToVisible, so a timeToVisible of 0.5 adds 2 per
            // second.
            currentAlpha += (1f / timeToVisible) * Time.deltaTime;
            var col = Color;
            col.a = currentAlpha;
            Color = col;
        }

        currentTXCoord += Time.deltaTime * TXAnimateSpeed;
        // Wraps by one period: with start 0 and end 1, a value of 1.2 becomes 0.2. The second
        // check handles negative speeds.
        if(currentTXCoord > endTXCoord) {
            currentTXCoord -= endTXCoord - startTXCoord;
        }
        if (currentTXCoord < startTXCoord) {
            currentTXCoord += endTXCoord - startTXCoord;
        }
        CreateMesh();
    }

    public Color Color {
        get {
            return color;
        }
        set {
            color = value;
            // Before the arrays exist the color is only stored and applied when the mesh is built.
            if (colors != null) {
                Color32 newColor = value;
                for (int i = 0; i < colors.Length; i++) {
                    colors[i] = newColor;
                }
                mesh.colors32 = colors;
                meshFilter.mesh = mesh;
            }
        }
    }

    [ContextMenu("RecreateMesh")]
    void CreateMesh() {

        // The arrays are reallocated only when segments changed since the last build.
        if (vertices == null || segments * 2 != vertices.Length) {
            CreateTempArrays();
        }

        int index = 0;

        float segmentGrades = 360f / segments;
        float halfWidth = ringWidth / 2;

        for (int s = 0; s < segments; s++) {
            float grades = (s * segmentGrades);


            vertices[index] = (Vector3)(Vector2.right * (ringSize - halfWidth)).Rotate(Mathf.Deg2Rad * grades);
            colors[index] = color;
            uvs[index] = new Vector2(0, currentTXCoord);
            index++;

            vertices[index] = (Vector3)(Vector2.right * (ringSize + halfWidth)).Rotate(Mathf.Deg2Rad * grades);
            colors[index] = color;
            uvs[index] = new Vector2(1, currentTXCoord);
            index++;


        }

        for (int s = 0; s < segments; s++) {
            for (int i = 0; i < segmentTriangleIndexes.Length; i++) {
                // The modulo closes the ring: with 4 segments (8 vertices), the last segment's
                // indices 6,7,8,7,9,8 become 6,7,0,7,1,0.
                triangles[s * 6 + i] = (segmentTriangleIndexes[i] + (s * 2)) % vertices.Length;
            }
        }

        // Vertices are assigned before SetTriangles, so the indices refer to vertices already in
        // the mesh.
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors32 = colors;
        mesh.SetTriangles(triangles, 0);
        meshFilter.mesh = mesh;
    }
}
