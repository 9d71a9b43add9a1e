/*
 * Names the drawing layers; NewLayerManager gives each value a z band, and a value without a
 * config there has no band to look up.
 */
namespace Elrizo.Legends.View.Game.Order {
    public class Layer {
        public enum LayerName {
            Background,
            Decals,
            Entities,
            Bullets,
            SkyObjects,
            Hud,
            Fog,
            Landscape,
            BackgroundDecals,
            GRID,
        }
        
    }
}
