using System;
using System.Collections.Generic;

namespace Elrizo.Legends
{
    /// <summary>
    /// The game's event bus. Listeners register for one event class and are called, in the order
    /// they were added, with each event of exactly that class that is raised. Adding a listener
    /// twice keeps one registration. The bus lives until DestroyInstance, which the fight calls on
    /// its way out so that no listener outlives it; the next use starts an empty bus.
    /// </summary>
    public class Events
    {
        private static Events instanceInternal;

        public static Events instance
        {
            get
            {
                if (instanceInternal == null)
                {
                    instanceInternal = new Events();
                }
                return instanceInternal;
            }
        }

        public static void DestroyInstance()
        {
            instanceInternal = null;
        }

        private readonly Dictionary<Type, Action<GameEvent>> delegates = new Dictionary<Type, Action<GameEvent>>();
        private readonly Dictionary<Delegate, Action<GameEvent>> delegateLookup = new Dictionary<Delegate, Action<GameEvent>>();

        public void AddListener<T>(Action<T> del) where T : GameEvent
        {
            if (delegateLookup.ContainsKey(del))
            {
                return;
            }

            Action<GameEvent> internalDelegate = e => del((T)e);
            delegateLookup[del] = internalDelegate;

            Action<GameEvent> current;
            delegates.TryGetValue(typeof(T), out current);
            delegates[typeof(T)] = current + internalDelegate;
        }

        public void RemoveListener<T>(Action<T> del) where T : GameEvent
        {
            Action<GameEvent> internalDelegate;
            if (!delegateLookup.TryGetValue(del, out internalDelegate))
            {
                return;
            }
            delegateLookup.Remove(del);

            Action<GameEvent> current;
            if (delegates.TryGetValue(typeof(T), out current))
            {
                current -= internalDelegate;
                if (current == null)
                {
                    delegates.Remove(typeof(T));
                }
                else
                {
                    delegates[typeof(T)] = current;
                }
            }
        }

        /// <summary>
        /// Listeners added or removed by a listener take effect from the next event on.
        /// </summary>
        public void Raise(GameEvent e)
        {
            Action<GameEvent> listeners;
            if (delegates.TryGetValue(e.GetType(), out listeners))
            {
                listeners(e);
            }
        }
    }
}
