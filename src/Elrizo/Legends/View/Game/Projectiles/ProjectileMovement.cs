using Elrizo.Legends.Model.Game.Units.Projectiles;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Projectiles {
    /// <summary>
    /// How a projectile travels from source to target; ProjectileViewComponent ticks it every frame.
    /// </summary>
    public interface ProjectileMovement {
        void Fire(Projectile projectile, Vector3 source, Vector3 target);

        /// <summary>
        /// Advances by delta seconds; true once the destination is reached.
        /// </summary>
        bool Tick(float delta);

        Vector3 Position { get; }
        Vector3 Direction { get; }

        /// <summary>
        /// Progress of the travel, from 0 to 1.
        /// </summary>
        float T { get; }
    }
}
