using UnityEngine;

/// <summary>
/// Holds the level's static depth blockers, baked into one mesh. SwapMesh takes the mesh out
/// of the filter or puts it back, so the debug options can turn the blockers off and on.
/// </summary>
public class StaticZBlockerManager : MonoBehaviour
{
    public MeshFilter meshFilter;
    public Mesh blockerMesh;

    public void SwapMesh()
    {
        meshFilter.sharedMesh = meshFilter.sharedMesh == null ? blockerMesh : null;
    }
}
