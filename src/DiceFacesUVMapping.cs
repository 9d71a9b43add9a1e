/*
 * Writes the corners of the first sprite's UV rectangle onto groups of mesh vertices, once for
 * each entry in faceValues. It runs at Start and can be run again from the "SpawnDice" context
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiceFacesUVMapping : MonoBehaviour
{
    public List<Sprite> diceFaces = new List<Sprite>();
    public MeshFilter faces;
    public bool[] faceValues = new bool[6];

    void Start()
    {
        var mesh = faces.mesh;
        Vector2[] UVs = mesh.uv;
        for (int i = 0; i < faceValues.Length; i++)
        {
            // Triangle indices are read at 5i, 5i+1, 5i+2 and 5i+5; for example, i = 1 reads
            // entries 5, 6, 7 and 10.
            int a = mesh.triangles[5 * i];
            int b = mesh.triangles[5 * i + 1];
            int c = mesh.triangles[5 * i + 2];
            int d = mesh.triangles[5 * i + 5];

            UVs[a] = diceFaces[0].uv[1];
            UVs[b] = diceFaces[0].uv[0];
            UVs[c] = diceFaces[0].uv[2];
            UVs[d] = diceFaces[0].uv[3];
        }
        // The edited copy must be assigned back, because mesh.uv returns an array.
        faces.mesh.uv = UVs;
    }

    [ContextMenu("SpawnDice")]
    public void UpdateTest()
    {
        Start();
    }

    void Update()
    {

    }
}
