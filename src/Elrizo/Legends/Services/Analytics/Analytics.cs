/*
 * Routes game analytics events through a single static IAnalytics implementation. The
 * implementation in use is a logger with no delegate, so events such as startedAdventure only
 * reach the Unity log. A logger built with a delegate would also pass each event on unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Services.Analytics
{
    public class Analytics
    {
        #region IMPLEMENTATION
        
        public interface IAnalytics
        {
            void CustomEvent(string eventId, Dictionary<string, object> parameters = null);
        }
        
        #endregion
        
        #region STATIC MEMBERS

        private static IAnalytics implementation = new LoggerImplementation("DummyAnalytics", null);

        #endregion
        
        #region EVENTS

        public static void StartedAdventure(string adventureId, string legend)
        {
            implementation.CustomEvent("startedAdventure", new Dictionary<string, object>()
            {
                {"adventureId", adventureId},
                {"legend", legend}
            });
        }
        #endregion
        
            
        #region DEBUG
        
        private class LoggerImplementation : IAnalytics
        {
            private IAnalytics delegateAnalytics;
            private string prefix;
            
            public LoggerImplementation(string prefix, IAnalytics delegateAnalytics)
            {
                this.prefix = prefix;
                this.delegateAnalytics = delegateAnalytics;
            }
            
            public void CustomEvent(string eventId, Dictionary<string, object> parameters = null)
            {
                // Parameters print as key=value pairs joined with |, for example
                // adventureId=x|legend=y. Null parameters print as an empty string.
                string parametersString = parameters?.Select(pair => $"{pair.Key}={pair.Value}").ToStringArray("|") ?? "";
                UnityEngine.Debug.Log($"{prefix}: {eventId} - {parametersString}");

                // Forwarding happens after logging and passes the same dictionary.
                if (delegateAnalytics != null)
                {
                    delegateAnalytics.CustomEvent(eventId, parameters);
                }
            }
        }

        /// <summary>
        /// Only writes a log line; the implementation in use is left unchanged.
        /// </summary>
        public static void Enable()
        {
            UnityEngine.Debug.Log("DummyAnalytics.Enabling");
        }

        #endregion
    }
}
