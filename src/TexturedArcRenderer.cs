/*
 * Builds an open textured arc from 0 to degrees, at Start when createOnStart is set or whenever
 * CreateMesh is called. It uses segments + 1 pairs of inner and outer vertices, with u running 0
 * to 1 across the width and v fixed at 0.5. Update only drives the alpha fade over timeToVisible
 * after each enable. The Color setter writes into the vertex colors once the arrays exist.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TexturedArcRenderer : MonoBehaviour {

    public Color color = Color.white;
    private MeshRenderer meshRenderer;
    private MeshFilter meshFilter;
    Mesh mesh;
    Vector3[] vertices;
    Color32[] colors;
    Vector2[] uvs;
    int[] segmentTriangleIndexes = { 0, 1, 2, 1, 3, 2 };
    int[] triangles;
    public int segments;
    public float ringSize;
    public float ringWidth;
    public float degrees;
    public float strongLineCoord;
    public float timeToVisible;
    float currentAlpha;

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
        // An open arc needs one more vertex pair than it has segments, e.g. 3 segments need 4
        // edges.
        vertices = new Vector3[(segs + 1) * 2];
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
            currentAlpha += (1f / timeToVisible) * Time.deltaTime;
            var col = Color;
            col.a = currentAlpha;
            Color = col;
        }


    }

    public Color Color {
        get {
            return color;
        }
        set {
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
    public void CreateMesh() {

        if (vertices == null || (segments + 1) * 2 != vertices.Length) {
            CreateTempArrays();
        }

        int index = 0;

        // For example, 90 degrees in 3 segments gives edges at 0, 30, 60 and 90.
        float segmentGrades = degrees / segments;

        for (int s = 0; s < segments+1; s++) {
            
            float grades = (s * segmentGrades);

            // strongLineCoord sets where ringSize falls across the width. The inner radius is
            // ringSize - ringWidth × strongLineCoord and the outer is ringSize + ringWidth × (1 -
            // strongLineCoord), so ringSize 2, width 1 and coord 0.25 give 1.75 to 2.75.
            vertices[index] = (Vector3)(Vector2.right * (ringSize + (ringWidth * -strongLineCoord))).Rotate(Mathf.Deg2Rad * grades);
            colors[index] = color;
            uvs[index] = new Vector2(0, .5f);
            index++;

            vertices[index] = (Vector3)(Vector2.right * (ringSize + (ringWidth * (1 - strongLineCoord)))).Rotate(Mathf.Deg2Rad * grades);
            colors[index] = color;
            uvs[index] = new Vector2(1, .5f);
            index++;


        }

        for (int s = 0; s < segments; s++) {
            for (int i = 0; i < segmentTriangleIndexes.Length; i++) {
                // There is no modulo here: the last segment uses the extra edge pair, so both ends
                // stay open.
                triangles[s * 6 + i] = segmentTriangleIndexes[i] + (s * 2);
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors32 = colors;
        mesh.SetTriangles(triangles, 0);
        meshFilter.mesh = mesh;
    }
}
