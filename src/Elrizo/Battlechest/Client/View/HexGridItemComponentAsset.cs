/*
 * Maps each tile state to its sprites in a ScriptableObject asset created from the editor menu;
 * HexGridItemComponent asks it for the sprite to show.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Battlechest.Client.View {

    [System.Serializable]
    public class HexGridItemComponentConfig {
        public HexGridItemComponentState state;
        public List<Sprite> images;
    }

    [CreateAssetMenu (fileName = "HexGridItemComponentAsset", menuName = "Elrizo/Legends/HexGridItemComponentAsset")]
    public class HexGridItemComponentAsset : ScriptableObject {
        public List<HexGridItemComponentConfig> hexGridItemComponentConfig = new List<HexGridItemComponentConfig> ();

        /// <summary>
        /// Returns the first image of the first config whose state matches, or null if none
        /// matches; an empty images list throws.
        /// </summary>
        public Sprite GetSpriteState (HexGridItemComponentState state) {
            foreach (var config in hexGridItemComponentConfig) {
                if (config.state == state) {
                    return config.images[0];
                }
            }
            return null;
        }
    }
}
