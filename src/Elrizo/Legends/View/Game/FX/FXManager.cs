using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

namespace Elrizo.Legends.View.Game.FX
{
    /// <summary>
    /// Spawns single FX from Resources and FXMega prefabs from a preloaded dictionary.
    /// </summary>
    public class FXManager: MonoSingleton<FXManager>
    {
        public const string FXBasePath = "Prefabs/FX/";
        
        public const string FXMegaPath = "Assets/ResourcesBundle/Prefabs/Scenario/FXMega";

        /// <summary>
        /// Los prefabs de FXMegaComponent pre-cargados
        /// </summary>
        [NonSerialized]
        public Dictionary<string, GameObject> fxMegaPrefabs;

        public bool autoPreload;

        protected override void OnAwake()
        {
            if (autoPreload)
            {
                Preload();
            }
        }

        public void Preload()
        {
            // Runs once; later calls keep the existing dictionary.
            if (fxMegaPrefabs != null)
            {
                return;
            }
            
            var t0 = Time.realtimeSinceStartup;

            fxMegaPrefabs = new Dictionary<string, GameObject>();
            foreach (var fxMega in DataHelper.LoadAllFXMegaList ())
            {
                // Dictionary.Add throws on two prefabs with the same name.
                fxMegaPrefabs.Add (fxMega.name, fxMega);
            }

            var t1 = Time.realtimeSinceStartup;
            Debug.LogFormat ("FXManager: Preload-Pre time: {0}", (t1-t0));
            // Instantiating the contained FX once warms them up before first real use.
            InstantiateDummyPreloadedFX (fxMegaPrefabs);
            var t2 = Time.realtimeSinceStartup;
            Debug.LogFormat ("FXManager: Preload time: {0}", (t2-t0));
        }

        /// <summary>
        /// Needs Preload to have run; otherwise fxMegaPrefabs is null.
        /// </summary>
        private GameObject LoadFXMega(string key)
        {
            if (fxMegaPrefabs.TryGetValue (key, out var prefab))
            {
                return prefab;
            }
            else
            {
                // Unknown names throw rather than return null.
                throw new Exception (string.Format ("Could not load FXMega: {0}", key));
            }
        }

        public FXComponent AddFXToUnit(string fxName, Unit unit)
        {
            var fx = Instantiate (ResourcesWrapper.Load (FXManager.FXBasePath + fxName) as GameObject);
            var c = fx.GetComponent<FXComponent> ();

            var unitView = unit.unitView;
            Transform transform = unitView.GraphicUnit;
            fx.transform.SetParent (transform, false);
            // z of -1 draws the effect in front of the unit graphic.
            fx.transform.localPosition = new Vector3 (c.offset.x, c.offset.y, -1f);
            c.StartFX (new FXConfig ());

            return c;
        }

        public FXComponent AddFXToPoint(string fxName, Vector3 position)
        {
            var fx = Instantiate (ResourcesWrapper.Load (FXManager.FXBasePath + fxName) as GameObject);
            var c = fx.GetComponent<FXComponent> ();
            fx.transform.position = position;
            c.StartFX (new FXConfig ());
            // Added after StartFX, so it is not on the object during StartFX.
            fx.AddComponent<LayerBehaviour> ();

            return c;
        }

        /// <summary>
        /// Añade el FXMega especificado a la vista de la Unit.
        /// </summary>
        /// <param name="fxMegaName">El nombre del fx mega que se debe añadir a la unidad.</param>
        /// <param name="unit">La unidad a la que se le añadirá el fxMega.</param>
        public FXMegaComponent AddFXMegaToUnit(string fxMegaName, Unit unit)
        {
            var prefab = LoadFXMega (fxMegaName);
            var go = Instantiate (prefab);

            FXMegaComponent fxMega = go.GetComponent<FXMegaComponent>();

            UnitViewComponent unitView = unit.unitView;
            // The unit view takes over the instance; its lifetime is not handled here.
            unitView.AddFXMega (fxMega);

            return fxMega;
        }
        
        /// <summary>
        /// Añade el FXMega especificado a los attach points de la Unit.
        ///
        /// El FXMega seguirá su actualización hasta que se termine naturalmente.
        /// </summary>
        /// <param name="fxMegaName">El nombre del fx mega que se debe añadir a la unidad.</param>
        /// <param name="unit">La unidad a la que se le añadirá el fxMega.</param>
        public FXMegaController AddFXMegaIndependentToUnit(string fxMegaName, Unit unit, Action<FXMegaComponent> customizeFXMegaInstance = null)
        {
            var prefab = LoadFXMega (fxMegaName);
            var go = Instantiate (prefab);

            if (customizeFXMegaInstance != null)
            {
                // Runs before the controller starts, so changes apply to the configuration.
                customizeFXMegaInstance.Invoke(go.GetComponent<FXMegaComponent>());
            }

            UnitViewComponent unitView = unit.unitView;

            return AddFXMegaIndependentToUnit(go, unitView);
        }
        
        /// <summary>
        /// Añade el FXMega de un objeto pre-instanciado a los attach points de la Unit.
        ///
        /// El FXMega seguirá su actualización hasta que se termine naturalmente.
        /// </summary>
        /// <param name="fxMegaGO">El objeto del fx mega que se debe añadir a la unidad.</param>
        /// <param name="unitView">La vista de unidad asociada que tendrá como padres los attach points.</param>
        public FXMegaController AddFXMegaIndependentToUnit(GameObject fxMegaGO, UnitViewComponent unitView)
        {
            var fxMegaCtrl = fxMegaGO.GetComponent<FXMegaController>();

            var acp = unitView.AttachPointContainer;
            // Parenting to the reference lets attach points in local space line up.
            fxMegaCtrl.transform.SetParent (acp.ReferenceTransform);
            fxMegaCtrl.StartFX (acp);

            return fxMegaCtrl;
        }

        /// <summary>
        /// Añade el FXMega especificado en una posición.
        ///
        /// El FXMega seguirá su actualización hasta que se termine naturalmente.
        /// </summary>
        /// <param name="fxMegaName">El nombre del fx mega que se debe añadir.</param>
        public FXMegaController AddFXMegaIndependentToPosition(string fxMegaName, Vector3 position, bool flipped = false)
        {
            var prefab = LoadFXMega (fxMegaName);
            var go = Instantiate (prefab);

            if (flipped)
            {
                Transform transform = go.transform;
                // Flips horizontally by negating x scale.
                transform.localScale = transform.localScale.WithX(-transform.localScale.x);
            }

            var fxMegaCtrl = go.GetComponent<FXMegaController>();
            fxMegaCtrl.transform.position = position;
            // Uses the prefab's own container, which may be null.
            fxMegaCtrl.StartFX (go.GetComponent<AttachPointContainer>());
            return fxMegaCtrl;
        }
        
        public FXMegaController AddFXMegaToAttachPointContainer(string fxMegaName, AttachPointContainer attachPointContainer)
        {
            var prefab = LoadFXMega (fxMegaName);
            var go = Instantiate (prefab);

            var fxMegaCtrl = go.GetComponent<FXMegaController>();
            fxMegaCtrl.transform.SetParent(attachPointContainer.ReferenceTransform);
            fxMegaCtrl.StartFX (attachPointContainer);
            return fxMegaCtrl;
        }

        public FXMegaComponent AddDependingFXMegaToAttachPointContainer(string fxMegaName, AttachPointContainer attachPointContainer)
        {
            var prefab = LoadFXMega (fxMegaName);
            var go = Instantiate (prefab);

            var fxMega = go.GetComponent<FXMegaComponent> ();
            // Not started here; the caller sends the events to the returned component.
            fxMega.transform.parent = attachPointContainer.ReferenceTransform;
            fxMega.attachPointContainer = attachPointContainer;
            fxMega.Configure ();
            return fxMega;
        }
        
        /// <summary>
        /// Creates each distinct FX prefab once under an inactive, far-off container, then destroys
        /// it all after a second.
        /// </summary>
        public void InstantiateDummyPreloadedFX(Dictionary<string, GameObject> prefabs)
        {
            var container = new GameObject ("FXCacheContainer");
            // Inactive while filling so no copy runs Awake or plays during setup.
            container.SetActive (false);
            container.transform.position = new Vector3(-10000,-10000,-10000);
            
            var added = new HashSet<GameObject>();

            foreach (var pair in prefabs)
            {
                var prefab = pair.Value;

                try
                {
                    var fxMega = prefab.GetComponent<FXMegaComponent>();
                    
                    foreach (var fxmegaAction in fxMega.actions)
                    {
                        var fxPrefab = fxmegaAction.fxPrefab;
                    
                        // Prefabs shared across FXMegas are created only once.
                        if (fxPrefab == null || added.Contains(fxPrefab.gameObject))
                        {
                            continue;
                        }

                        added.Add(fxPrefab.gameObject);
                        
                        var copy = Instantiate (fxPrefab.gameObject, container.transform);
                        copy.transform.ResetLocal();
                        copy.SetActive (true);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat ("Could not preload fx {0} for {1}", prefab.gameObject.name, ex.Message);
                }
            }
            
            // Removing EventSounds before activation stops the warm-up copies from playing sounds.
            container.GetComponentsInChildren<EventSounds> (true).ForEach (es => DestroyImmediate (es));
            container.SetActive (true);
            // Kept alive one second so the copies run briefly before being destroyed.
            Destroy (container, 1);
        }


        private void UnmuteMasterAudio()
        {
            bool soundFXOn = SROptions.Current.DefaultContainer.IsSoundFXOn;
            if (AudioController.IsInstanceValid)
            {
                AudioController.Instance.SetSoundFXStatus (soundFXOn);
            }
        }

        public void CheckInstance()
        {
            bool wasValid = FXManager.IsInstanceValid;
            bool amI = Instance == this;
            Debug.LogFormat ("FXManager - wasValid:{0} - isMe:{1}", wasValid, amI);
        }
    }
}
