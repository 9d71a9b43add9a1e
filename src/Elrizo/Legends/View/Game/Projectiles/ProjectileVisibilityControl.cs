namespace Elrizo.Legends.View.Game.Projectiles {
    /// <summary>
    /// Shows a projectile once it is set up and hides it when its travel ends.
    /// </summary>
    public interface ProjectileVisibilityControl {
        void ProjectileInitialized();
        void MakeInvisible();
    }
}
