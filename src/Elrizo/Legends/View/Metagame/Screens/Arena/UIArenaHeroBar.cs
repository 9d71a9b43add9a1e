/*
 * Fills a container with hero items cloned from a template prefab, which Awake hides. AddHero
 * clones it, names the clone by the hero's unique id and hands on position and animation settings.
 * Clear destroys every child except the template, so the template may sit inside the container.
 */
using System.Linq;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaHeroBar : MonoBehaviour
    {
        public UIArenaHeroItem heroPrefab;
        public Transform container;

        void Awake()
        {
            heroPrefab.gameObject.SetActive(false);
        }

        public void AddHero(Hero hero, int position = 0, bool withAnim = false)
        {
            var heroItem = Instantiate(heroPrefab, container);
            heroItem.gameObject.SetActive(true);
            heroItem.name = hero.UniqueId;
            heroItem.SetHero(hero, position, withAnim);
        }

        public void Clear()
        {
            foreach (var child in container.GetChildren().ToList())
            {
                // The template is skipped so it survives for later AddHero calls.
                if (child.gameObject != heroPrefab.gameObject)
                    Destroy(child.gameObject);
            }
        }
    }
}
