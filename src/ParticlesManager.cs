/*
 * Spawns UI particle effects: it instantiates a registered particle system chosen by object name,
 * or any given object, under a UI element, places it there, then reparents it to this singleton.
 */
using Elrizo.Legends.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ParticlesManager : MonoSingleton<ParticlesManager>
{
    public List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    // Start is called before the first frame update
    void Start()
    {

    }

    public GameObject SpawnUIParticle(string name, RectTransform uiObject)
    {

        // The first system whose object name matches is used; with none the method returns null.
        var particleSys = particleSystems.FirstOrDefault(system => system.gameObject.name == name);

        if (particleSys != null)
        {
            var particle = Instantiate(particleSys, uiObject);
            // Zero anchored position puts it on its anchor within the element; the object needs a
            // RectTransform.
            particle.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // World position is kept, so the effect stays where it appeared but is no longer a
            // child of the element.
            particle.transform.SetParent(transform, true);
            particle.gameObject.SetActive(true);
            return particle.gameObject;
        }
        

        return null;
    }

    public GameObject SpawnUIParticle(GameObject go, RectTransform uiObject)
    {
        var particle = Instantiate(go, uiObject);
        particle.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        particle.transform.SetParent(transform, true);
        particle.gameObject.SetActive(true);
        return particle.gameObject;
    }
}
