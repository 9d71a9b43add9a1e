/*
 * Draws a closed ring mesh whose alpha is tweened with DOTween. ShowCircle raises alpha to 0.7,
 * and HideCircle lowers it to 0, instantly when fadeTime is 0. Start keeps the authored color in
 * oriColor and zeroes alpha, so the ring starts hidden. The fadeIn and fadeOut flags make repeated
 * show or hide calls do nothing until the opposite fade completes.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TexturedCircleRenderer : MonoBehaviour {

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
    public float timeToVisible;
    float currentAlpha;
    public bool createOnStart;

    public Color oriColor;

    bool fadeIn = false;
    bool fadeOut = false;
    TweenerCore<float, float, FloatOptions> myTween;

    // Use this for initialization
    void Start () {
        oriColor = color;
        color = new Color(oriColor.r, oriColor.g, oriColor.b, 0);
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
    }

    public void ShowCircle(float fadeTime, bool autoHide) {

        if(fadeIn) {
            return;
        }
        fadeIn = true;
        float f = Color.a;
        // The tween runs on the local f, starting at the current alpha. OnUpdate copies f into
        // Color each step, so the vertex colors follow.
        myTween = DOTween.To(()=> f,
            x => f = x,
            .7f,
            fadeTime).OnUpdate(()=> {
                Color c = Color;
                c.a = f;
                Color = c;
            }).OnComplete(()=> {
                fadeOut = false;
                // With autoHide, the ring fades out over 1 second after a 0.5 second delay.
                if (autoHide) {
                    HideCircle(1, .5f);
                }
            });
    }

    public void HideCircle(float fadeTime, float delay = 0) {

        // An instant hide first kills the running tween, forcing it to complete.
        if(fadeTime == 0 && myTween != null) {
            myTween.Kill(true);
            myTween = null;
        }

        if (fadeOut) {
            return;
        }
        fadeOut = true;

        // Clearing fadeIn here lets ShowCircle start again right away.
        if(fadeTime == 0) {
            Color c = Color;
            c.a = 0;
            Color = c;
            fadeIn = false;
            return;
        }

        // The fade-out always starts from 0.7, not from the current alpha.
        float f = .7f;
        myTween = DOTween.To(() => f,
            x => f = x,
            0,
            fadeTime).SetDelay(delay).OnUpdate(() => {
                Color c = Color;
                c.a = f;
                Color = c;
            }).OnComplete(() => {
                fadeIn = false;
            });
    }

    public Color Color {
        get {
            return color;
        }
        set {
            // Before the mesh is built only the field changes, and CreateMesh later reads it.
            color = value;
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
            // u runs from 0 inside to 1 outside, and v is fixed at 0.5.
            uvs[index] = new Vector2(0, 0.5f);
            index++;

            vertices[index] = (Vector3)(Vector2.right * (ringSize + halfWidth)).Rotate(Mathf.Deg2Rad * grades);
            colors[index] = color;
            uvs[index] = new Vector2(1, 0.5f);
            index++;


        }

        for (int s = 0; s < segments; s++) {
            for (int i = 0; i < segmentTriangleIndexes.Length; i++) {
                // The modulo makes the last segment reuse vertices 0 and 1, which closes the ring.
                triangles[s * 6 + i] = (segmentTriangleIndexes[i] + (s * 2)) % vertices.Length;
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors32 = colors;
        mesh.SetTriangles(triangles, 0);
        meshFilter.mesh = mesh;
    }
}
