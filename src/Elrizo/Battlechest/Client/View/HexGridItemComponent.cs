/*
 * Drives the look of one hex tile's sprite with DOTween animations: which sprite shows for a
 * state, its tint, and pop-in, fade and bump scale effects. Awake caches the child sprite
 * renderer, the renderers under the Debug and MouseOver children, and the sprite's starting scale,
 * which every effect returns to, so it must run before any other method. SetState and ForceState
 * switch the sprite through the asset lookup, and SetColor and SetColorWithBlend tint it.
 * LateUpdate keeps the hover highlight's alpha tied to the main sprite's, and the stored state
 * decides whether hovering shows at all.
 */
using DG.Tweening;
using Elrizo.Battlechest.Client.Utils;
using UnityEngine;
using Elrizo.Legends.Controller.Game.Activities;

namespace Elrizo.Battlechest.Client.View {

    [ExecuteInEditMode]
    public class HexGridItemComponent : MonoBehaviour {
        public HexGridItemComponentAsset gridItemAsset;
        private SpriteRenderer spriteRenderer;
        private SpriteRenderer debugSpriteRenderer;
        /// <summary>
        /// Scale captured in Awake; every shrink and bump is relative to it and tweens back to it.
        /// </summary>
        private Vector3 oriScale;
        private SpriteRenderer mouseOverSpirteRenderer;
        /// <summary>
        /// True while the hideWithDelay fade from SetState may still be running; tells the next
        /// SetState to kill the renderer's tweens.
        /// </summary>
        private bool hasTween;
        /// <summary>
        /// Color and scale tweens started by SetColor and SetColorWithBlend, kept so a later call
        /// can complete or kill them.
        /// </summary>
        Tweener tweenerSpriteRenderer;
        Tweener tweenerTransform;

        void Awake () {
            this.spriteRenderer = GetComponentInChildren<SpriteRenderer> ();
            Transform debugTransform = this.transform.Find ("Debug");
            debugSpriteRenderer = debugTransform.GetComponentInChildren<SpriteRenderer> ();
            this.oriScale = this.spriteRenderer.transform.localScale;
            Transform mouseOverTransform = this.transform.Find ("MouseOver");
            mouseOverSpirteRenderer = mouseOverTransform.GetComponentInChildren<SpriteRenderer> ();
        }

        HexGridItemComponentState state = HexGridItemComponentState.SHORT_WALK;
        public void SetState (HexGridItemComponentState state, float delay = 0f, float hideWithDelay = 0f) {
            // Only the hideWithDelay fade sets hasTween, so only then are the renderer's tweens
            // killed. A pending delayed state change (id this) is always killed and its shrink
            // undone; other scale tweens on the transform keep running.
            if (hasTween) {
                this.spriteRenderer.DOKill ();
            }
            if (DOTween.Kill (this) > 0) {
                this.spriteRenderer.transform.localScale = oriScale;
            }

            {
                this.spriteRenderer.color = Color.white;
                // Delayed change: the tile shrinks now to 1/1.4 of its scale (1 becomes about
                // 0.714), and the new state and sprite apply only when the 0.2 s grow-back starts
                // after the delay. Until then, state keeps the old value for hover checks. The
                // tween is tagged with this so the next SetState can cancel it.
                if (delay > 0) {
                    this.spriteRenderer.transform.localScale = oriScale / 1.4f;
                    this.spriteRenderer.transform.DOScale (oriScale, .2f).SetDelay (delay).SetId (this).OnStart (() => {
                        this.state = state;
                        this.spriteRenderer.sprite = gridItemAsset.GetSpriteState (this.state);
                        this.spriteRenderer.color = Color.white;
                    });
                } else {
                    // Pop-in while the flag is set: shrink to 1/1.4 and grow back over 0.3 s. This
                    // tween has no id, so DOTween.Kill(this) in a later call does not stop it.
                    if (InterfaceDataRepository.instance.skillJustSelected) {
                        this.spriteRenderer.transform.localScale = oriScale / 1.4f;
                        this.spriteRenderer.transform.DOScale (oriScale, .3f).SetEase (Ease.OutSine);

                    }
                    this.state = state;
                    this.spriteRenderer.sprite = gridItemAsset.GetSpriteState (this.state);
                    this.spriteRenderer.color = Color.white;
                    if (hideWithDelay > 0) {
                        // Fades alpha to 0 over hideWithDelay seconds after a 0.5 s wait; hasTween
                        // is cleared when the fade completes.
                        this.spriteRenderer.DOFade (0, hideWithDelay).SetDelay (.5f).OnComplete (() => {
                            this.hasTween = false;

                        });
                        this.hasTween = true;
                    } else {
                        this.hasTween = false;
                    }
                }
            }
        }

        public void ForceState (HexGridItemComponentState state, bool animate = false) {
            if (!animate) {
                // Passing true completes the transform's tweens before killing them, so scale
                // lands on their end values; color tweens on the renderer, such as a pending fade,
                // keep running.
                this.spriteRenderer.transform.DOKill (true);
                this.state = state;
                this.spriteRenderer.sprite = gridItemAsset.GetSpriteState (this.state);
                this.spriteRenderer.color = Color.white;
            } else {
                this.state = state;
                this.spriteRenderer.sprite = gridItemAsset.GetSpriteState (this.state);
                this.spriteRenderer.color = Color.white;
                // After a 0.2 s delay the sprite grows to 1.15 times its scale over 0.2 s, then
                // shrinks back over 0.15 s; SetDelay applies to the first tween only, while state
                // and sprite change at once.
                this.spriteRenderer.transform.DOScale (oriScale * 1.15f, .2f).OnComplete (() => {
                    this.spriteRenderer.transform.DOScale (oriScale, .15f);
                }).SetDelay (.2f);
            }
        }

        public void SetStatus (bool b) {
            this.spriteRenderer.enabled = b;
        }

        public void SetColor (Color color, float delay = 0) {
            // Running tweens jump to their end values first, so they do not later overwrite the
            // color and scale set below.
            if (tweenerSpriteRenderer != null && tweenerSpriteRenderer.IsPlaying ()) {
                tweenerSpriteRenderer.Complete ();
            }
            if (tweenerTransform != null && tweenerTransform.IsPlaying ()) {
                tweenerTransform.Complete ();
            }

            if (delay == 0) {
                this.spriteRenderer.color = color;
                this.spriteRenderer.transform.localScale = oriScale;
            } else {
                if(color.a == 0) {
                    this.spriteRenderer.color = color;
                    this.spriteRenderer.transform.localScale = oriScale;
                }
                // With a delay, the tile starts at the target color with alpha 0 and shrunk to
                // 1/1.4, then after the delay fades in over 0.3 s and grows back over 0.2 s.
                this.spriteRenderer.color = color.WithA (0);
                tweenerSpriteRenderer = this.spriteRenderer.DOColor (color, .3f).SetDelay (delay);
                this.spriteRenderer.transform.localScale = oriScale / 1.4f;
                tweenerTransform = this.spriteRenderer.transform.DOScale (oriScale, .2f).SetDelay (delay);
            }
        }

        public void SetColorWithBlend (Color color, bool onlyScale = false) {
            // A tracked color tween still playing is killed unless only the scale should change;
            // transform tweens are killed either way so the bump below starts from the current
            // scale.
            if (tweenerSpriteRenderer != null && tweenerSpriteRenderer.IsPlaying ()) {
                if (!onlyScale) {
                    tweenerSpriteRenderer.Kill ();
                }
                this.spriteRenderer.transform.DOKill ();
            }
            // A fully transparent tile first takes the target's RGB at alpha 0, so the 0.3 s color
            // tween only fades it in rather than also shifting hue. Example: hidden tile, target
            // red, gives red at alpha 0 fading to opaque red.
            if (this.spriteRenderer.color.a == 0 && !onlyScale) {
                this.spriteRenderer.color = color.WithA (0);
            }
            // Bump: shrink to 1/1.15 of the scale over 0.1 s, then back over 0.2 s.
            this.spriteRenderer.transform.DOScale (oriScale / 1.15f, .1f).OnComplete (() => {
                this.spriteRenderer.transform.DOScale (oriScale, .2f);
            });
            if (!onlyScale) {
                tweenerSpriteRenderer = this.spriteRenderer.DOColor (color, .3f);
            }
        }

        public void SetStatusDebug (bool b) {
            this.debugSpriteRenderer.enabled = b;
        }

        public void SetColorDebug (Color color) {
            this.debugSpriteRenderer.color = color;
        }
        void LateUpdate () {

            // Copies the main sprite's alpha onto the highlight each frame so it fades with the
            // tile, and turns the highlight off once the tile is out of range.
            if (mouseOverSpirteRenderer.enabled) {
                if (state != HexGridItemComponentState.OUT_OF_RANGE) {
                    Color color = mouseOverSpirteRenderer.color;
                    color.a = spriteRenderer.color.a;
                    mouseOverSpirteRenderer.color = color;
                } else {
                    mouseOverSpirteRenderer.enabled = false;
                }
            }
        }
        /// <summary>
        /// Unity calls this while the pointer is over the tile's collider; out-of-range tiles never
        /// show the highlight.
        /// </summary>
        public void OnMouseOver () {
            if (state != HexGridItemComponentState.OUT_OF_RANGE) {
                mouseOverSpirteRenderer.enabled = true;
            }
        }

        public void OnMouseExit () {
            mouseOverSpirteRenderer.enabled = false;
        }
    }
}
