// Stand-in for SRDebugger: the debug panel's visibility and option containers, the system information report and the console log it collects.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SRDebugger;
using SRDebugger.Services;
using SRF.Service;
using UnityEngine;

public static class SRDebug
{
    public static DebugService Instance => SRServiceManager.GetService<DebugService>();
}

namespace SRDebugger
{
    public delegate void VisibilityChangedDelegate(bool isVisible);

    public sealed class DebugService
    {
        // Objects whose options the panel's options tab lists.
        readonly List<object> optionContainers = new List<object>();

        public bool IsDebugPanelVisible { get; private set; }

        public event VisibilityChangedDelegate PanelVisibilityChanged;

        /// <summary>
        /// Only the flag and the event change here, while SRDebugger itself also builds and shows
        /// the panel's interface.
        /// </summary>
        public void ShowDebugPanel()
        {
            if (IsDebugPanelVisible) return;
            IsDebugPanelVisible = true;
            PanelVisibilityChanged?.Invoke(true);
        }

        public void HideDebugPanel()
        {
            if (!IsDebugPanelVisible) return;
            IsDebugPanelVisible = false;
            PanelVisibilityChanged?.Invoke(false);
        }

        public void AddOptionContainer(object container)
        {
            if (!optionContainers.Contains(container)) optionContainers.Add(container);
        }

        public void AddSystemInfo(InfoEntry entry, string category = "Default")
        {
            SRServiceManager.GetService<ISystemInformationService>().Add(entry, category);
        }
    }

    // One line of the system information: a title and a value, read when the report is made.
    public sealed class InfoEntry
    {
        Func<object> valueGetter;

        public string Title { get; private set; }
        public bool IsPrivate { get; private set; }
        public object Value => valueGetter();

        public static InfoEntry Create(string name, Func<object> getter, bool isPrivate = false)
        {
            return new InfoEntry { Title = name, valueGetter = getter, IsPrivate = isPrivate };
        }

        public static InfoEntry Create(string name, object value, bool isPrivate = false)
        {
            return new InfoEntry { Title = name, valueGetter = () => value, IsPrivate = isPrivate };
        }
    }
}

namespace SRDebugger.Services
{
    public interface ISystemInformationService
    {
        void Add(InfoEntry info, string category = "Default");
        Dictionary<string, Dictionary<string, object>> CreateReport(bool includePrivate = false);
    }

    public interface IConsoleService
    {
        IReadOnlyList<ConsoleEntry> AllEntries { get; }
    }

    public sealed class ConsoleEntry
    {
        public LogType LogType;
        public string Message;
        public string StackTrace;
    }

    public sealed class SystemInformationService : ISystemInformationService
    {
        readonly Dictionary<string, List<InfoEntry>> categories = new Dictionary<string, List<InfoEntry>>();

        public SystemInformationService()
        {
            Add(InfoEntry.Create("Operating System", RuntimeInformation.OSDescription), "System");
            // In this stub the "Device Model" line holds the process's CPU architecture, not the
            // device model that SRDebugger itself reports.
            Add(InfoEntry.Create("Device Model", RuntimeInformation.OSArchitecture.ToString()), "System");
        }

        public void Add(InfoEntry info, string category = "Default")
        {
            if (!categories.TryGetValue(category, out var list)) categories[category] = list = new List<InfoEntry>();
            list.RemoveAll(e => e.Title == info.Title);
            list.Add(info);
        }

        public Dictionary<string, Dictionary<string, object>> CreateReport(bool includePrivate = false)
        {
            var report = new Dictionary<string, Dictionary<string, object>>();
            foreach (var pair in categories)
            {
                var items = new Dictionary<string, object>();
                foreach (var entry in pair.Value)
                    if (includePrivate || !entry.IsPrivate) items[entry.Title] = entry.Value;
                report[pair.Key] = items;
            }
            return report;
        }
    }

    // Keeps every message the engine's Debug logs.
    public sealed class ConsoleService : IConsoleService
    {
        readonly List<ConsoleEntry> entries = new List<ConsoleEntry>();

        public ConsoleService()
        {
            Application.logMessageReceived += (condition, stackTrace, type) =>
                entries.Add(new ConsoleEntry { LogType = type, Message = condition, StackTrace = stackTrace });
        }

        public IReadOnlyList<ConsoleEntry> AllEntries => entries;

        // Runs when the stand-ins' assembly loads, so the log is complete from the program's start.
#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StartListening()
        {
            SRServiceManager.GetService<IConsoleService>();
        }
#pragma warning restore CA2255
    }
}

namespace SRDebugger.UI.Tabs
{
    // The panel's information tab: Refresh reads the current report.
    public class InfoTabController : MonoBehaviour
    {
        public Dictionary<string, Dictionary<string, object>> Shown { get; private set; }

        public void Refresh()
        {
            Shown = SRServiceManager.GetService<ISystemInformationService>().CreateReport();
        }
    }
}

namespace SRF.Service
{
    // Hands out one instance of each service, made on first request.
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        static readonly Dictionary<Type, Func<object>> defaults = new Dictionary<Type, Func<object>>
        {
            { typeof(DebugService), () => new DebugService() },
            { typeof(ISystemInformationService), () => new SystemInformationService() },
            { typeof(IConsoleService), () => new ConsoleService() },
        };

        public static T GetService<T>() where T : class
        {
            if (!services.TryGetValue(typeof(T), out var service))
            {
                if (!defaults.TryGetValue(typeof(T), out var make)) return null;
                services[typeof(T)] = service = make();
            }
            return (T)service;
        }
    }
}

namespace SRF
{
    public static class SRFGameObjectExtensions
    {
        public static void SetLayerRecursive(this GameObject o, int layer)
        {
            o.layer = layer;
            foreach (Transform child in o.transform) child.gameObject.SetLayerRecursive(layer);
        }
    }
}
