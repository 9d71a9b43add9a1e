/*
 * Gives each layer its own z band and places an object's z inside its layer's band from its x and
 * y. The static constructor lays out the bands once, walking the config list backwards from z 1.
 * Later entries (Hud first) therefore get the lowest z, and earlier ones (Landscape last) the
 * highest. Each band is width long and followed by a gap of 1. GetLayeredPosition rewrites only z
 * and keeps x and y.
 */
using System;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Order {
    public class NewLayerManager {
        private static LayerConfig[] layers;

        class LayerConfig {
            public Layer.LayerName layerName;
            public float width;
            public float zScale;
            public float layerStart;
            public float layerEnd;

            public bool sorted;
        }
        
        static NewLayerManager() {
            // The array is sized by the enum count and indexed by each value's number, so the enum
            // must keep default 0..n-1 numbering, and a value missing from configs leaves a null
            // slot.
            layers = new LayerConfig[Enum.GetValues(typeof(Layer.LayerName)).Length];

            var configs = new System.Collections.Generic.List<LayerConfig>() {
                new LayerConfig() { layerName = Layer.LayerName.Landscape, width = 10f, sorted = false },
                new LayerConfig() { layerName = Layer.LayerName.Background, width = 10f, sorted = false},
                new LayerConfig() { layerName = Layer.LayerName.BackgroundDecals, width = 10f, sorted = false},
                new LayerConfig() { layerName = Layer.LayerName.Decals, width = 500f, sorted = false},
                new LayerConfig() { layerName = Layer.LayerName.GRID, width = 10f, sorted = false},
                new LayerConfig() { layerName = Layer.LayerName.Entities, width = 3000, sorted = true},
                new LayerConfig() { layerName = Layer.LayerName.Bullets, width = 0f, sorted = false},
                new LayerConfig() { layerName = Layer.LayerName.SkyObjects, width = 10f, sorted = false},
                new LayerConfig() { layerName = Layer.LayerName.Fog, width = 10f, sorted = false},
                new LayerConfig() { layerName = Layer.LayerName.Hud, width = 100f, sorted = false},
                
            };

            float start = 1f;
            

            // Worked through: Hud 1..101, Fog 102..112, SkyObjects 113..123, Bullets 124..124,
            // Entities 125..3125, GRID 3126..3136, Decals 3137..3637, BackgroundDecals 3638..3648,
            // Background 3649..3659, Landscape 3660..3670.
            for (int i = configs.Count - 1; i >= 0; i--) {
                var config = configs[i];
                
                config.layerStart = start;
                config.layerEnd = start + config.width;
                
                start = config.layerEnd + 1f;

                layers[(int) config.layerName] = config;
            }
        }

        public static Vector3 GetLayeredPosition(Layer.LayerName layerName, Vector3 position, float yAdjust = 0) {
            
            var layerConfig = layers[(int) layerName];

            float min;
            float max;
            float value;
            
            // Unsorted layers scale y down by 100 and use a min..max of -20..1; the sorted
            // Entities layer uses raw y over -20..5, so y spreads depth across its wide band.
            if (!layerConfig.sorted) {
                min = -20;
                max = +1;
                value = yAdjust + position.y * 0.01f;
            } else {
                min = -20;
                max = +5;
                value = position.y + yAdjust;
            }
            
            // x adds a small tie-break for objects on the same row; for example, a sorted object
            // at x 10, y 2 with yAdjust 0 gives a value of 2.01.
            value += position.x * 0.001f;
            
            float newZ = Util.GeneralLerp(min, max, layerConfig.layerStart, layerConfig.layerEnd, value);
            position.z = newZ;
            
            return position;
        }
        
    }
}
