/*
 * Creates a view for each projectile entity. While enabled, it listens for entity-added events.
 * For each projectile, it instantiates the prefab loaded by the projectile's kind, names the
 * instance after that kind and parents it under world. It then hands the projectile to the
 * instance's ProjectileViewComponent, which starts the flight. Other entity types are ignored.
 */
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units.Projectiles;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Projectiles {
    public class ProjectileViewManager : MonoBehaviour {
        public static string prefabFolder = "Prefabs/Projectiles";

        public Transform world;

        public void OnEnable() {
            Debug.Log("ProjectileViewManager enabled");
            Events.instance.AddListener<EntityAddedEvent>(EntityAddedListener);
        }
        
        public void OnDisable() {
            Debug.Log("ProjectileViewManager disabled");
            // Removing the listener here stops a disabled or destroyed manager from receiving
            // events.
            Events.instance.RemoveListener<EntityAddedEvent>(EntityAddedListener);
        }        

        public void EntityAddedListener(EntityAddedEvent theEvent) {
            if (theEvent.entity is Projectile) {
                Projectile projectile = (Projectile) theEvent.entity;
                
                GameObject original = FindPrefab(projectile.kind);
                
                GameObject instance = Instantiate(original);
                instance.name = "PROJ--" + projectile.kind;
                instance.transform.parent = world;
                
                instance.GetComponent<ProjectileViewComponent>().SetProjectile(projectile);
            }
        }

        public GameObject FindPrefab(string kind) {
            return DataHelper.LoadProjectile(kind);
        }
    }
}
