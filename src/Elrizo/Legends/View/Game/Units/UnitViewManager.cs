/*
 * Creates a view for each Unit added to the game and places it under the world transform. The
 * view's prefab is loaded by unit kind from the units asset bundle.
 */
using UnityEngine;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.AssetBundles;

namespace Elrizo.Legends.View.Game.Units {

    
    public class UnitViewManager : MonoBehaviour
    {
        
        public string prefabFolder = "Prefabs/Units/Characters";

        public Transform world;

        public void OnEnable() {

            Events.instance.AddListener<EntityAddedEvent> (EntityAddedListener);  
            
        }

        public void OnDisable() {
            
            Events.instance.RemoveListener<EntityAddedEvent> (EntityAddedListener);  
        }

        public void EntityAddedListener(EntityAddedEvent theEvent) {

            // Added entities that are not units are ignored.
            if (theEvent.entity is Unit) {

                var unit = (Unit) theEvent.entity;
                InstantiateUnitView (unit);
            
            }

        }

        public GameObject InstantiateUnitView(Unit unit)
        {
            GameObject instance = null;

            // A unit with no view gets a new prefab instance, and its Start then calls
            // InitUnitView. A unit that already has a view is rebound to it and initialised at
            // once, because that view's Start has already run.
            if (unit.unitView == null)
            {
                instance = GameObject.Instantiate(FindPrefab(unit.kind));
                instance.GetComponent<UnitViewComponent>().SetUnit(unit);
            } else {
                instance = unit.unitView.gameObject;
                UnitViewComponent unitViewComponent = instance.GetComponent<UnitViewComponent>();
                unitViewComponent.SetUnit(unit);
                unitViewComponent.InitUnitView();
            }
            // For example, a unit with CodeName Alpha and kind Archer becomes UNIT-Alpha-Archer.
            instance.name = "UNIT-" + unit.CodeName + "-" + unit.kind;
            // worldPositionStays false means the position SetUnit wrote is read as local to the
            // world transform.
            instance.transform.SetParent(world, false);

            return instance;
        }

        public static GameObject FindPrefab(string kind) {
            return AssetBundleManager.LoadAsset<GameObject>("units", kind);
        }

        public static AssetBundleRequest FindPrefabAsync(string kind) {
            return AssetBundleManager.LoadAssetAsync<GameObject>("units", kind);

        }

    }

}
