/*
 * Drives the visible half of one model Unit. It keeps position and mirror flip in sync with the
 * unit, and it picks animations: idle as the fallback, take-damage and dodge from combat events.
 * It forwards exoskeleton animation events to attached FX and to the model, owns the health bar
 * and outline, and runs the death or corpse sequence. SetUnit has to come before Start or
 * InitUnitView, since most methods dereference the unit. Awake caches the child components that
 * OnEnable subscribes to. Update removes finished FX each frame and returns idle units to the idle
 * animation.
 */
using UnityEngine;
using Elrizo.Legends.Model.Game.Units;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Utils;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Units.Outline;
using UnityEngine.SceneManagement;
using Elrizo.AssetBundles;
using Elrizo.Legends.View.Game.CinematicIds;
using Elrizo.Legends.Controller.Game;

namespace Elrizo.Legends.View.Game.Units {

    public class UnitViewComponent : MonoBehaviour
    {
        public delegate void AnimationEventHandler(string eventId); 

        /// <summary>
        /// Parent for the health bar, which inherits this socket's position.
        /// </summary>
        public Transform confirmButtonSocket;

        public const string IDLEANIM = "Idle";
        public const string WALKANIM = "Walk";
        public const string RUNANIM = "Run";
        public const string ATTACK = "Attack";
        public const string DEATH = "Death";
        public const string TAKEDAMAGE = "TakeDamage";
        public const string VICTORY = "Victory";
        public const string DODGE = "Dodge";

        private Unit unit;
        private ExoSkeletonData exoSkeletonData;
        private ExoSkeletonAnimator exoSkeletonAnimator;
        private AttachPointContainer attachPointContainer;
        private List<FXMegaComponent> fxMegaComponents = new List<FXMegaComponent>();
        /// <summary>
        /// A reusable scratch list lets CleanFXMega remove items without changing the list it is
        /// iterating, and without allocating a new list every frame.
        /// </summary>
        private List<FXMegaComponent> fxMegaComponentsTmpListToRemove = new List<FXMegaComponent>();
        private MeshRenderer[] renders;
        public NewHealthBarOverUnit healthBar;
        private Activity selectedSkillOnHUD;
        public UnitStatToTextUpdater armorDisplay;
        /// <summary>
        /// Records which mirror state the graphic currently shows, so that UpdatePositionAndFlip
        /// only rescales when the unit's flip differs from it.
        /// </summary>
        private bool isFlipped;
        /// <summary>
        /// When false, SetDead destroys the whole object at once instead of leaving a fading
        /// corpse.
        /// </summary>
        public bool shouldLeaveCorpse = true;

        [HideInInspector] public MasterAnimationController masterAnimationController;
        private IOutline outline;

        private CinematicManagerComponent cinematicManager;

        private CinematicIdsComponent cinematicIds;

        public Activity SelectedSkillOnHUD
        {
            get { return selectedSkillOnHUD; }
            set { selectedSkillOnHUD = value; }
        }

        public void SetFlippedAtt(bool flipped)
        {
            isFlipped = flipped;
        }

        public bool GetFlippedAtt()
        {
            return isFlipped;
        }

        public bool IsHealthBarOverUnitVisible()
        {
            if (healthBar == null)
            {
                return false;
            }

            // A hidden bar is parked at local y 7000 by SetVisibility rather than deactivated, so
            // any other height counts as visible.
            return healthBar.transform.localPosition.y != 7000f;
        }

        public void SetHealthBarOverUnit(bool visibility, bool animateDamage = false)
        {
            if (healthBar != null)
            {
                SetVisibility(healthBar.transform, visibility, animate: animateDamage);
            }
        }

        private bool InCinematicMode()
        {
            return cinematicManager != null && cinematicManager.isCinematicRunning;
        }

        public void UpdatePositionAndFlip()
        {
            // The unit position is a Vector2, so only x and y are compared and written. The z of
            // the local position is kept.
            if ((Vector2)transform.localPosition != unit.position)
            {
                transform.localPosition = unit.position;
            }
            if (unit.isFlipped != isFlipped)
            {
                // The flip keeps the scale's magnitude and sets only its sign. For example,
                // scale.x 1.5 with unit.isFlipped true gives -1.5, and going back gives 1.5 again.
                Vector3 scale = GraphicUnit.localScale;
                var flipscale = unit.isFlipped ? -1 : 1;
                scale.x = Mathf.Abs(scale.x) * flipscale;
                GraphicUnit.localScale = scale;
                // This branch only runs when the two flags differ, so toggling leaves isFlipped
                // equal to unit.isFlipped.
                isFlipped = !isFlipped;
            }
        }

        public void Update()
        {
            CleanFXMega();

            if (unit != null)
            {
                UpdatePositionAndFlip();

                // Dead units are left alone so that the death animation is not replaced by idle.
                if (!unit.states.IsOn("DEAD"))
                {
                    if (unit.isIdle && !unit.remove)
                    {
                        //Forces Idle animation 
                        if (!masterAnimationController.activeAnimationController.IsPlaying || masterAnimationController.activeAnimationController.looping)
                        {
                            PlayIdleAnimation();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finished FX are collected first and removed in a second pass, because removing from
        /// fxMegaComponents inside its own foreach would throw.
        /// </summary>
        private void CleanFXMega()
        {
            fxMegaComponentsTmpListToRemove.Clear();
            foreach (var fx in fxMegaComponents)
            {
                if (fx.IsFinished)
                {
                    fxMegaComponentsTmpListToRemove.Add(fx);
                }
            }
            foreach (var fx in fxMegaComponentsTmpListToRemove)
            {
                fxMegaComponents.Remove(fx);
                Destroy(fx.gameObject);
            }
        }

        private void Awake()
        {
            // Awake runs before OnEnable, so exoSkeletonAnimator is already cached when OnEnable
            // subscribes to its events.
            exoSkeletonData = GetComponentInChildren<ExoSkeletonData>();
            exoSkeletonAnimator = GetComponentInChildren<ExoSkeletonAnimator>();
            attachPointContainer = GetComponentInChildren<AttachPointContainer>();
            renders = GetComponentsInChildren<MeshRenderer>();
            masterAnimationController = GetComponent<MasterAnimationController>();
            // Adds a MasterAnimationController when none is present, so every PlayAnimation call
            // has a controller to use.
            if (masterAnimationController == null)
            {
                masterAnimationController = gameObject.AddComponent<MasterAnimationController>();
            }
        }

        private void Start()
        {
            cinematicManager = MonoSingleton<CinematicManagerComponent>.Instance;
            // This runs only if SetUnit was called before the first frame. A view that already
            // exists is initialised directly through InitUnitView by UnitViewManager.
            if (unit != null)
            {
                InitUnitView();
                MonoSingleton<DynamicGridObstacle2D>.Instance.UpdateUnitObstacleStatus(unit, false);
            }
        }

        public void InitUnitView()
        {
            // Registers this view with the stage controller, then snaps to the unit's position and
            // flip, then builds the outline and health bar. Every step reads unit, so unit must be
            // set first.
            MonoSingleton<StageControllerComponent>.Instance.AddUnitView(this);
            UpdatePositionAndFlip();

            if (unit.isIdle)
            {
                PlayIdleAnimation();
            }

            transform.localPosition = unit.position;
            CreateOutline();
            CreateHealthBarOverUnit();

            cinematicIds = GetComponent<CinematicIdsComponent>();
        }

        /// <summary>
        /// Hides a transform by moving it to local y 7000 and shows it by moving it to visibleYPos
        /// (default 0). The x and z are kept. With animate, showing pops the scale from 0.3 to 1
        /// over 0.2 s, and hiding shrinks it to 0.3 before parking it.
        /// </summary>
        public void SetVisibility(Transform gameObject, bool isVisible, float visibleYPos = 0, bool animate = false)
        {
            if (gameObject != null)
            {
                if (isVisible)
                {
                    // Tweens still running on the transform are killed first. Otherwise a pending
                    // hide's OnComplete could move the transform to 7000 after it has been shown.
                    DOTween.Kill(gameObject.transform);
                    if (animate)
                    {
                        gameObject.localScale = new Vector3(0.3f, 0.3f, 1);
                        gameObject.localPosition = new Vector3((gameObject.localPosition.x), visibleYPos, (gameObject.localPosition.z));
                        gameObject.DOScale(1, 0.2f).SetEase(Ease.OutBack);
                    }
                    else
                    {
                        gameObject.localScale = Vector3.one;
                        gameObject.localPosition = new Vector3((gameObject.localPosition.x), visibleYPos, (gameObject.localPosition.z));
                    }
                }
                else
                {
                    DOTween.Kill(gameObject.transform);

                    if (animate)
                    {
                        gameObject.localScale = Vector3.one;
                        gameObject
                            .DOScale(0.3f, 0.2f)
                            .SetEase(Ease.InBack)
                            .OnComplete(() =>
                            {
                                gameObject.localPosition = new Vector3((gameObject.localPosition.x), 7000f, (gameObject.localPosition.z));
                                // Scale is reset to 1 once the transform is parked, so a later
                                // non-animated show starts from full size.
                                gameObject.localScale = Vector3.one;
                            });
                    }
                    else
                    {
                        gameObject.localScale = Vector3.one;
                        gameObject.localPosition = new Vector3((gameObject.localPosition.x), 7000f, (gameObject.localPosition.z));
                    }
                }
            }
        }

        private void InstantiateHealthBarOverUnit()
        {
            GameObject prefab =
                AssetBundleManager.LoadAsset<GameObject>("units", "HealthBarOverUnit");

            var instance = Instantiate(prefab);
            healthBar = instance.transform.GetComponentInChildren<NewHealthBarOverUnit>();
            // worldPositionStays false puts the bar at the socket's local origin.
            healthBar.transform.SetParent(confirmButtonSocket, false);
            healthBar.unit = unit;
            healthBar.SetColor(unit.unitGroup);
            healthBar.Refresh();
            // The bar starts hidden. SetHealthBarOverUnit reveals it later.
            SetVisibility(healthBar.transform, false);
        }

        public void CreateHealthBarOverUnit()
        {
            // Units in the NO_LIFEBAR state get no bar. A view with no socket has nowhere to
            // attach one.
            if (unit.states.IsOn("NO_LIFEBAR") || confirmButtonSocket == null)
            {
                return;
            }

            // Repeated calls reuse the existing bar and only refresh its color and contents.
            if (healthBar == null)
            {
                InstantiateHealthBarOverUnit();
            }
            healthBar.SetColor(unit.unitGroup);
            healthBar.Refresh();
        }

        public void CreateOutline()
        {
            // The outline is optional. An IOutline on the same GameObject, such as
            // EntityExoskeletonOutline, is initialised on the graphic. Without one, ShowOutline
            // and HideOutline do nothing.
            outline = GetComponent<IOutline>();
            if (outline != null)
            {
                outline.Initialize(GraphicUnit.gameObject);
            }
        }

        public void OnEnable()
        {
            // Every view receives every combat event. Each handler compares the event's unit with
            // this view's own unit.
            Events.instance.AddListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
            Events.instance.AddListener<UnitMissedAttack>(PlayMissedAnimationHandler);
            Events.instance.AddListener<UnitEvadedAttack>(PlayEvadedAnimationHandler);

            if (exoSkeletonAnimator != null)
            {
                exoSkeletonAnimator.animationEvent += HandleExoSkeletonEvent;
                exoSkeletonAnimator.animationFinishedEvent += AnimationFinishedEventHandler;
            }
        }

        public void OnDisable()
        {
            // These unsubscriptions mirror OnEnable, so a disabled or destroyed view stops
            // reacting to events.
            Events.instance.RemoveListener<UnitAttackPostDamage>(UnitAttackPostDamageHandler);
            Events.instance.RemoveListener<UnitMissedAttack>(PlayMissedAnimationHandler);
            Events.instance.RemoveListener<UnitEvadedAttack>(PlayEvadedAnimationHandler);


            if (exoSkeletonAnimator != null)
            {
                exoSkeletonAnimator.animationEvent -= HandleExoSkeletonEvent;
                exoSkeletonAnimator.animationFinishedEvent -= AnimationFinishedEventHandler;
            }
        }

        public AttachPointContainer AttachPointContainer => attachPointContainer;

        public void UnitAttackPostDamageHandler(UnitAttackPostDamage theEvent)
        {
            // Only a living target whose event asks to show hurt reacts. A target that is not idle
            // keeps its current animation.
            if (unit == theEvent.target && !unit.states.IsOn("DEAD") 
                                        && theEvent.showHurt)
            {
                // This is the same view as this one, because theEvent.target equals unit.
                var targetUnitView = theEvent.target.unitView;
                if (theEvent.target.isIdle)
                {
                    targetUnitView.PlayTakeDamageAnimation();
                }
            }
        }

        private void PlayMissedAnimationHandler(UnitMissedAttack e)
        {
            // A missed attack dodges the event's target, while an evaded attack dodges the event's
            // unit.
            PlayDodgeAnimationHandler(e.target);
        }

        private void PlayEvadedAnimationHandler(UnitEvadedAttack e)
        {
            PlayDodgeAnimationHandler(e.unit);
        }

        private void PlayDodgeAnimationHandler(Unit eventUnit)
        {
            if (unit == eventUnit && !unit.states.IsOn("DEAD"))
            {
                var targetUnitView = eventUnit.unitView;
                if (eventUnit.isIdle)
                {
                    targetUnitView.PlayAnimation(DODGE);
                }
            }
        }

        /// <summary>
        /// Links the model and view both ways and gives the model this view's attach points. This
        /// sets world position, and InstantiateUnitView then reparents with worldPositionStays
        /// false, so the value is effectively used as a local position.
        /// </summary>
        public void SetUnit(Unit unit)
        {
            this.unit = unit;
            transform.position = this.unit.position;

            unit.attachPointProvider = AttachPointContainer;
            unit.unitView = this;
        }

        public Unit GetUnit()
        {
            return this.unit;
        }

        public void PlayAnimation(string animation)
        {
            masterAnimationController.PlayAnimation(animation, null);
        }

        public void PlayAnimation(string animation, AnimationExtraData? extraData)
        {
            masterAnimationController.PlayAnimation(animation, extraData);
        }

        private void PlayTakeDamageAnimation()
        {
            // Units without a TakeDamage animation are skipped instead of being sent an unknown
            // name.
            if (masterAnimationController.HasAnimation(TAKEDAMAGE))
            {
                PlayAnimation(TAKEDAMAGE);
            }
        }

        public void HandleExoSkeletonEvent(string eventId)
        {
            HandleAnimationEvent(eventId);
        }

        /// <summary>
        /// Attached FX see every animation event, even before a unit is assigned. The animation
        /// controller and the model only get the event when a unit exists.
        /// </summary>
        public void HandleAnimationEvent(string eventId)
        {
            foreach (var fx in fxMegaComponents)
            {
                fx.HandleEvent(eventId);
            }

            if (unit == null) return;
            masterAnimationController.HandleAnimationEvent(eventId);
            unit.HandleViewEvent(eventId);
        }

        private void AnimationFinishedEventHandler(string animationName, int animationId)
        {
            if (unit == null) return;

            // After any animation ends, an idle unit that is alive goes back to Idle.
            if (unit.isIdle && !unit.states.IsOn("DEAD"))
            {
                PlayIdleAnimation();
            }
        }

        public void PlayIdleAnimation()
        {
            masterAnimationController.PlayAnimation(IDLEANIM, null);
        }

        /// <summary>
        /// The transform of the exoskeleton graphic. When no exoskeleton exists it is this object's
        /// transform. Flip, outline and hit FX all attach here.
        /// </summary>
        public Transform GraphicUnit
        {
            get
            {
                if (exoSkeletonData != null)
                {
                    return exoSkeletonData.transform;
                }

                return transform;
            }
        }

        public void SetHeightOffset(float heightOffset)
        {
            GetComponent<LayerBehaviour>().yAdjust = heightOffset;
        }

        public void setColorAndOffset(Color color, Vector4 offset)
        {
            var posAsColor = new Color(1.0f, 1.0f, 1.0f);

            // A non-zero offset is packed into the exoskeleton color as RGB with alpha 1. For
            // example, an offset of (0.2, 0.5, 0, 0) gives Color(0.2, 0.5, 0, 1). A zero offset
            // gives white.
            if (offset.magnitude > 0)
            {
                posAsColor = new Color(offset.x, offset.y, offset.z, 1);
            }

            if (exoSkeletonData != null)
            {
                exoSkeletonData.SetColor(posAsColor);
            }
        }

        public void AddFXMega(FXMegaComponent fxMegaComponent)
        {
            fxMegaComponent.transform.parent = transform;
            fxMegaComponent.attachPointContainer = attachPointContainer;
            // Without a unit, the sound config is null.
            fxMegaComponent.customSoundConfig = this.unit?.unitDefinition.soundConfig;
            fxMegaComponent.Configure();
            // Tracked FX get animation events from HandleAnimationEvent and are destroyed by
            // CleanFXMega once they finish.
            fxMegaComponents.Add(fxMegaComponent);
        }

        public void ForceFXMegaWithTagToFinish(string tag)
        {
            foreach (var fx in fxMegaComponents)
            {
                if (fx.ContainsTag(tag))
                {
                    // This only marks the FX as finished. They are destroyed in the next Update
                    // through CleanFXMega.
                    fx.SetAsFinished();
                }
            }
        }

        public void OverrideAnimation(string animationName, string overrideId, int priority)
        {
            // Overrides always target the Idle slot, keyed by overrideId and ranked by priority.
            // RemoveOverrideAnimation drops the override with the same id.
            masterAnimationController.OverrideAnimation(IDLEANIM, animationName, overrideId, priority);
        }

        public void RemoveOverrideAnimation(string overrideId)
        {
            masterAnimationController.RemoveOverrideAnimation(IDLEANIM, overrideId);
        }

        public void ShowOutline(Color color)
        {
            if (outline == null) return;
            outline.Show(color);
        }

        public void HideOutline()
        {
            if (outline == null) return;
            outline.Hide();
        }

        public void SetDead()
        {
            if (shouldLeaveCorpse)
            {
                // Corpse mode keeps only what the corpse needs. Descendants that survive are those
                // with a BoxCollider2D, those named like the root or like the first MeshRenderer's
                // object, BlockingNodes, and anything named Node-something. The match is by name,
                // so any child with one of those names survives. The search includes inactive
                // children and the root itself, and the root is kept by the name check. This needs
                // at least one MeshRenderer in renders.
                Transform[] children = gameObject.GetComponentsInChildren<Transform>(true);
                foreach (var child in children)
                {
                    if (child.transform.GetComponent<BoxCollider2D>() != null ||
                        child.name == gameObject.name ||
                        child.name == renders[0].gameObject.name ||
                        child.name == "BlockingNodes" ||
                        child.name.StartsWith("Node"))
                    {
                        continue;
                    }
                    Destroy(child.gameObject);
                }

                UpdatePositionAndFlip();
                // Turning the component off stops Update, so the corpse no longer takes position,
                // flip or idle updates.
                enabled = false;

                transform.GetComponent<BoxCollider2D>().enabled = false;
                if (outline != null)
                {
                    outline.Delete();
                    outline = null;
                }

                // Unless LEAVE_CORPSE_VISIBLE is on, the corpse waits 0.8 s, fades over 0.8 s, and
                // is then destroyed, about 1.6 s in all.
                if(!unit.states.IsOn("LEAVE_CORPSE_VISIBLE")){
                    exoSkeletonData.transform
                        .GetComponent<MeshRenderer>().material
                        .DOFade(0f, 0.8f)
                        .SetDelay(0.8f)
                        .OnComplete(() =>
                        {
                            Destroy(gameObject);
                        });
                }
            }
            else
            {
                Destroy(gameObject);
            }


        }

        public CinematicIdsComponent CinematicIds => cinematicIds;

        /// <summary>
        /// Editor tool. It logs an error for each animation controller whose sequence name is not
        /// in the exoskeleton data, where FindAnimationIndex returns -1.
        /// </summary>
        [ContextMenu("ExoSkeletonValidateAnimations")]
        void ExoSkeletonValidateAnimations()
        {
            ExoSkeletonUnitAnimationController[] controllers = GetComponents<ExoSkeletonUnitAnimationController>();
            foreach (var controller in controllers)
            {
                if (controller.animator.data.FindAnimationIndex(controller.sequenceName) == -1)
                {
                    Debug.LogErrorFormat("The Animation: {0} is missing in AnimationController: {1}", controller.sequenceName, controller.name);
                }
            }
        }

        [ContextMenu("ExoSkeletonRemoveAnimations")]
        void ExoSkeletonRemoveAnimations()
        {
            // DestroyImmediate is used because this runs from the editor context menu rather than
            // during play.
            ExoSkeletonUnitAnimationController[] controllers = GetComponents<ExoSkeletonUnitAnimationController>();
            foreach (var controller in controllers)
            {
                DestroyImmediate(controller);
            }
        }

        [ContextMenu("ExoSkeletonCreateDefaultAnimatorController")]
        void ExoSkeletonCreateDefaultAnimatorController()
        {
            // Twelve default animations. Each entry maps an animation name to an exoskeleton
            // sequence name, for example Idle to Stand and AttackRanged to RangedAttack. Idle and
            // Victory start at a random frame.
            List<UnitDefaultAnimationsConfigData> list = new List<UnitDefaultAnimationsConfigData>();
            list.Add(new UnitDefaultAnimationsConfigData() { name = UnitViewComponent.IDLEANIM, sequenceName = "Stand", looping = true, randomStart = true });
            list.Add(new UnitDefaultAnimationsConfigData() { name = "IdleStatic", sequenceName = "StandStatic", looping = true, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = UnitViewComponent.WALKANIM, sequenceName = UnitViewComponent.WALKANIM, looping = true, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = "AttackRanged", sequenceName = "RangedAttack", looping = false, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = UnitViewComponent.ATTACK, sequenceName = UnitViewComponent.ATTACK, looping = false, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = "SpecialAttack", sequenceName = "SpecialAttackStart", looping = false, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = UnitViewComponent.TAKEDAMAGE, sequenceName = UnitViewComponent.TAKEDAMAGE, looping = false, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = "SpellCastA", sequenceName = "SpellCastA", looping = false, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = "SpellCastB", sequenceName = "SpellCastB", looping = false, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = UnitViewComponent.DEATH, sequenceName = UnitViewComponent.DEATH, looping = false, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = "Crippled", sequenceName = "Crippled", looping = true, randomStart = false });
            list.Add(new UnitDefaultAnimationsConfigData() { name = UnitViewComponent.VICTORY, sequenceName = UnitViewComponent.VICTORY, looping = true, randomStart = true });

            var animator = gameObject.GetComponentInChildren<ExoSkeletonAnimator>();
            foreach (var item in list)
            {
                // Adds one controller per entry, all driving the first ExoSkeletonAnimator found
                // in the children.
                var animController = gameObject.AddComponent<ExoSkeletonUnitAnimationController>();
                animController.name = item.name;
                animController.sequenceName = item.sequenceName;
                animController.looping = item.looping;
                animController.animator = animator;
                animController.randomStart = item.randomStart;
            }
        }

        [System.Serializable]
        struct UnitDefaultAnimationsConfigData
        {
            public string name;
            public string sequenceName;
            public bool looping;
            public bool randomStart;
        }

        [System.Serializable]
        struct UnitDefaultAnimationsConfigDataList
        {
            public List<UnitDefaultAnimationsConfigData> animations;
        }

        public void RaiseMessage(string text, Color color)
        {
            // The popup is anchored to this view's unit. The prefab overload below uses black as
            // its color.
            MonoSingleton<PopupManager>.Instance.RaiseGenericPopup(unit, color, text, null);
        }
        public void RaiseMessage(string text, string prefab)
        {
            MonoSingleton<PopupManager>.Instance.RaiseGenericPopup(unit, Color.black, text, prefab);
        }

        public void RaiseIconMessage(Sprite icon)
        {
            MonoSingleton<PopupManager>.Instance.RaiseIconPopup(unit, icon);
        }

        void OnDrawGizmosSelected()
        {
            // The socket is drawn only in the scene named CharacterCleanup, as a sphere of radius
            // 0.05.
            if (SceneManager.GetActiveScene().name == "CharacterCleanup")
            {
                Gizmos.DrawSphere(confirmButtonSocket.transform.position, 0.05f);
            }
        }

        public void SetConfirmButtonSocketHeight(float height)
        {
            // Replaces only the y value, which moves the health bar parented to the socket with
            // it.
            confirmButtonSocket.transform.localPosition = confirmButtonSocket.transform.localPosition.WithY(height);
        }
        
        public void OverridePortraitImage(string anim)
        {
            // Finds the InitiativeBar in the scene on every call, and the unit needs a portrait
            // there.
            GameObject.FindObjectOfType<InitiativeBar>().GetUnitPortrait(this.GetUnit()).OverrideExoSkeletonPortrait(anim);
        }

        public void OverrideExoPartAlpha(string partId, float alpha)
        {
            var idx = exoSkeletonData.FindPartIndex(partId);
            // An unknown part id returns -1, and nothing changes. The alpha is stored as a byte,
            // so 0.5 becomes 128 of 255.
            if (idx != -1)
            {
                var part = exoSkeletonData.parts[idx];
                part.color = (Color32)((Color)part.color).WithA(alpha);
            }
        }
    }
}
