/*
 * Tweens the color of whichever renderer sits on this object toward the color carried by a
 * zoom-on-action event. Components are checked in a fixed order: SpriteRenderer, tk2dSprite, mesh
 * material, then Tilemap. Only the first one found is faded, over 0.5 seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Elrizo.Legends.View.Game;
using DG.Tweening;
using UnityEngine.Tilemaps;

public class FadeColor : MonoBehaviour
{
    private MeshRenderer meshRenderer;
    private SpriteRenderer spriteRenderer;
    private tk2dSprite tk2dsprite;
    private Tilemap unityTilemap;

    /// <summary>
    /// The components are looked up once here; ones that are added later are never faded.
    /// </summary>
    private void Awake()
    {
        meshRenderer = transform.GetComponent<MeshRenderer>();
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
        tk2dsprite = transform.GetComponent<tk2dSprite>();
        unityTilemap = transform.GetComponent<Tilemap>();
    }

    public void OnEnable()
    {
        Elrizo.Legends.Events.instance.AddListener<ZoomOnActionEvent>(ZoomOnActionHandler);
    }

    public void OnDisable()
    {
        Elrizo.Legends.Events.instance.RemoveListener<ZoomOnActionEvent>(ZoomOnActionHandler);
    }

    private void ZoomOnActionHandler(ZoomOnActionEvent theEvent)
    {
        FadeColorBackground(theEvent.color, theEvent.time);
    }

    public void FadeColorBackground(Color color, float time)
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.DOColor(color, 0.5f);
        }
        else if (tk2dsprite != null)
        {
            DOTween.To(() => tk2dsprite.color, x => tk2dsprite.color = x, color, 0.5f);
        }
        else if (meshRenderer != null)
        {
            // Reading material gives this renderer its own material instance, so other objects
            // sharing the material are not recolored.
            meshRenderer.material.DOColor(color, 0.5f);
        }
        else if (unityTilemap != null)
        {
            DOTween.To(() => unityTilemap.color, x => unityTilemap.color = x, color, 0.5f);
        }
    }
}
