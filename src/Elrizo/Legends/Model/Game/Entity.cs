/*
 * Base for game objects that implement Update and carry a removal flag.
 */
using Elrizo.Legends.Model.Metagame.Cheats;

namespace Elrizo.Legends.Model.Game
{
    public abstract class Entity
    {
        public bool remove;

        public abstract void Update();
    }
}
