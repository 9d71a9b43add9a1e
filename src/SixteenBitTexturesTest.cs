/*
 * Copies every object with an ExoSkeletonRenderer three units down. The copies get a texture
 * blitted from the reference sprite, through the material, into a RenderTexture of a chosen
 * format, so they can be compared with the originals. The texture swap waits a short delay after
 * Start. After that, changing newTextureFormat in the Inspector rebuilds the texture and applies
 * it again.
 */
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using UnityEngine;
using UnityEngine.Rendering;

public class SixteenBitTexturesTest : MonoBehaviour
{
    public Sprite referenceSprite;

    public RenderTextureFormat newTextureFormat;

    public RenderTexture theRenderTexture;

    public List<GameObject> newExoSkeletons = new List<GameObject>();

    public Material material;

    public bool useRenderTexture = false;
    public void Start()
    {
        RecreateTexture();

        // The search runs once before any copy is made, so copies are never copied again.
        var all = FindObjectsOfType<ExoSkeletonRenderer>();
        for (int i = 0; i < all.Length; i++)
        {
            var exoSkeleton = all[i];
            var newSkeleton = Instantiate(exoSkeleton.gameObject);
            newSkeleton.transform.Translate(new Vector3(0, -3, 0));
            newExoSkeletons.Add(newSkeleton);
        }

        // 2/60 of a second is about two frames at 60 fps.
        Invoke(nameof(ReplaceTextures), 2f / 60f);


    }
    
    public void RecreateTexture()
    {
        var texture = referenceSprite.texture;

        // Width and height match the sprite's whole texture, with no depth buffer and linear
        // read/write.
        theRenderTexture = new RenderTexture(texture.width, texture.height, 0, newTextureFormat, RenderTextureReadWrite.Linear);

        Graphics.Blit(texture, theRenderTexture, material);
    }

    public void Update()
    {
        // Comparing with the live texture's format detects Inspector edits to newTextureFormat.
        if (theRenderTexture.format != newTextureFormat)
        {
            RecreateTexture();
            ReplaceTextures();
        }
    }

    public void ReplaceTextures()
    {
        for (int i = 0; i < newExoSkeletons.Count; i++)
        {
            var newExoSkeleton = newExoSkeletons[i];

            var renderer = newExoSkeleton.gameObject.GetComponentInChildren<Renderer>();

            // A property block overrides _MainTex for this renderer only and leaves the shared
            // material unchanged.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            block.SetTexture("_MainTex", theRenderTexture);
            renderer.SetPropertyBlock(block);

        }
    }


}
