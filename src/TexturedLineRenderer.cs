/*
 * Builds a dynamic ribbon mesh along local Y as a strip of quads, with two vertices per row and
 * alpha that ramps in at both ends. Start creates the Mesh and, if createOnStart is set, calls
 * CreateMesh, which fills the vertex, uv, colour and triangle arrays and hands them to the
 * MeshFilter. The Color setter rewrites every vertex colour in those arrays. OnEnable and Update
 * use it to fade the whole line in over timeToVisible seconds.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TexturedLineRenderer : MonoBehaviour
{
    /// <summary>
    /// Two triangles per quad over rows i and i+1, offset by 2*i for each segment.
    /// </summary>
    private int[]                     segmentTriangleIndexes =
    {
        0,
        1,
        2,
        1,
        3,
        2
    };
    public Color color         = Color.white; // for accessing from the outside
    public int   segments;
    public float length;
    public float lineWidth;
    public float strongLineCoord;
    public float startOffset;
    public int   fadeInStart;
    public int   fadeInEnd;
    public float timeToVisible;
    private MeshRenderer meshRenderer;
    private MeshFilter   meshFilter;
    private Mesh         mesh;
    private Vector3[]    vertices;
    private Color32[]    colors;
    private Vector2[]    uvs;
    private int[]        triangles;
    private float        currentAlpha;
    public  bool         createOnStart;


    private void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter   = GetComponent<MeshFilter>();
        mesh         = new Mesh();
        mesh.MarkDynamic();

        if (createOnStart)
        {
            CreateMesh();
        }
    }

    private void CreateTempArrays()
    {
        var numberOfSegments = segments;
        vertices  = new Vector3[(numberOfSegments + 1) * 2];
        colors    = new Color32[vertices.Length];
        uvs       = new Vector2[vertices.Length];
        triangles = new int[numberOfSegments * 2 * 3];
    }

    public void OnEnable()
    {
        if (timeToVisible > 0)
        {
            // On the first enable, Start has not yet run, so the mesh is null and the setter
            // returns early; only currentAlpha is reset.
            currentAlpha = 0;
            var setColor = Color;
            setColor.a = currentAlpha;
            Color      = setColor;
        }
    }

    private void Update()
    {
        if (timeToVisible > 0 && currentAlpha < 1)
        {
            // Alpha rises by deltaTime/timeToVisible each frame; with timeToVisible 2 it reaches 1
            // after about 2 seconds.
            currentAlpha += 1 / timeToVisible * Time.deltaTime;
            var setColor = Color;
            setColor.a = currentAlpha;
            Color      = setColor;
        }
    }

    public Color Color
    {
        set
        {
            if (colors == null || mesh == null)
            {
                return;
            }

            var col32 = (Color32)value;
            for (var i = 0; i < colors.Length; i++)
            {
                colors[i] = col32;
            }

            // Every vertex gets the same colour, so the end ramps from CreateMesh are replaced
            // while fading; the color field itself is left unchanged.
            mesh.colors32 = colors;
            meshFilter.mesh = mesh;
        }
        get { return color; }
    }
    
    
    [ContextMenu("RecreateMesh")]
    public void CreateMesh()
    {
        if (vertices == null || segments * 2 != vertices.Length)
        {
            CreateTempArrays();
        }

        var t = 0;

        // Row spacing: length 10, startOffset 2 and segments 4 give rows at y 2, 4, 6, 8 and 10.
        var l = (length - startOffset) / segments;
        for (var i = 0; i < segments + 1; i++)
        {
            // X spans lineWidth, and strongLineCoord sets how much of it lies left of the origin;
            // 0.5 centres the line.
            vertices[t] = new Vector2(lineWidth * -strongLineCoord, l * i + startOffset);
            colors[t]   = color;
            uvs[t]      = new Vector2(0, 0.5f);
            t++;
            vertices[t] = new Vector2(lineWidth * (1 - strongLineCoord), l * i + startOffset);
            colors[t]   = color;
            uvs[t]      = new Vector2(1, 0.5f);
            t++;
        }

        for (var i = 0; i < fadeInStart; i++)
        {
            // Row i gets i/fadeInStart of full alpha, so fadeInStart 4 gives 0, 63, 127 and 191 on
            // the first four rows.
            var alpha = (byte)(i / (float)fadeInStart * 255);
            colors[i * 2].a     = alpha;
            colors[i * 2 + 1].a = alpha;
        }

        for (var i = 0; i < fadeInEnd; i++)
        {
            var alpha = (byte)(i / (float)fadeInEnd * 255);
            // Counts back from the last row, which gets alpha 0.
            colors[(segments - i) * 2].a     = alpha;
            colors[(segments - i) * 2 + 1].a = alpha;
        }

        for (var i = 0; i < segments; i++)
        {
            for (var k = 0; k < segmentTriangleIndexes.Length; k++)
            {
                triangles[i * 6 + k] = (segmentTriangleIndexes[k] + i * 2) % vertices.Length;
            }
        }

        mesh.vertices = vertices;
        mesh.uv       = uvs;
        mesh.colors32 = colors;
        mesh.SetTriangles(triangles, 0);
        meshFilter.mesh = mesh;
    }
}
