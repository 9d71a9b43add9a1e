/*
 * Animates the renderer's material by stepping the main texture offset through a tile grid, one
 * cell per frame at framesPerSecond, while update is set.
 */
using UnityEngine;


public class LineRendererUVAnimation : MonoBehaviour
{
    public bool update;
    public int uvAnimationTileX = 2;
    public int uvAnimationTileY = 16;
    public float framesPerSecond = 30f;

    private void Start()
    {
    }

    void Update()
    {
        if (!update)
        {
            return;
        }

        int index = (int)(Time.time * framesPerSecond) % (uvAnimationTileX * uvAnimationTileY);
        // Size of every tile
        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        int col = index % uvAnimationTileX;
        int row = (int)(index / uvAnimationTileX);

        // Rows count down from the texture's top: index 13 on a 2x16 grid gives col 1, row 6,
        // offset (0.5, 0.5625).
        Vector2 uv = new Vector2(col * size.x, 1.0f - size.y - row*size.y);

        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", uv);
    }
}
