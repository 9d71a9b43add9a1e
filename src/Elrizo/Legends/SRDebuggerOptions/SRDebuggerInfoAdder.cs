/*
 * Registers rows in SRDebugger's system info tab for game state, heroes, build, localization,
 * joysticks and profiler readings, and refreshes that tab whenever the debug panel opens. Most
 * rows take a lambda, so their value reflects live state when the tab reads it, not state at
 * setup. Each lambda catches its own exceptions, logs them and returns an error string, so one
 * failing source cannot stop the rest of the tab from showing. Setup only does its work on its
 * first call, and it also subscribes the visibility handler that drives the refresh.
 */
using System;
using System.Globalization;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Localization;
using Elrizo.Legends.Performance;
using SRDebugger;
using SRDebugger.UI.Tabs;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.SRDebuggerOptions
{
    public class SRDebuggerInfoAdder
    {
        /// <summary>
        /// Static and never reset, so every call to Setup after the first returns at once, without
        /// adding duplicate rows or a second panel handler.
        /// </summary>
        private static bool alreadyAdded;
        
        const string CATEGORY_GAME = "Game";
        const string CATEGORY_BUILD = "Build";
        const string CATEGORY_LOCALIZATION = "Localization";
        const string CATEGORY_INPUT = "Input";
        const string CATEGORY_PROFILER = "Profiler";
        
        public static void Setup()
        {
            if (alreadyAdded)
                return;
            
            // Set before any registration, so if a registration below throws, later calls still
            // return early and do not retry.
            alreadyAdded = true;
            
            //GAME
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("Adventure", () =>
            {
                try
                {
                    // The null-coalescing fallback shows NONE when no adventure is active. A
                    // throw, for example from a manager that is not yet available, is shown as
                    // ERROR instead.
                    return MetagameManager.instance.GameManager.CurrentAdventure ?? "NONE";
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return "ERROR";
                }
                
            }), CATEGORY_GAME); 
            
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("Combat", () =>
            {
                try
                {
                    // The room is read only while a level instance exists. Index 0 takes the first
                    // room, and an out-of-range read on an empty result is caught below and shown
                    // as ERROR.
                    if (LevelManager.IsInstanceValid)
                        return MetagameManager.instance.EncounterManager.GetEncounterRooms()[0];
                    
                    return "NOTINCOMBAT";
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return "ERROR";
                }
                
            }), CATEGORY_GAME); 
            
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("Quest", () =>
            {
                try
                {
                    // A quest id is shown both in a level and on the map, unlike the Combat row,
                    // which needs a level.
                    if (LevelManager.IsInstanceValid || View.Map.NewMapManagerComponent.IsInstanceValid)
                        return MetagameManager.instance.EncounterManager.GetEncounterId();
                    
                    return "NO QUEST";
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return "ERROR";
                }
                
            }), CATEGORY_GAME); 
            
            //HEROES
            for (int i = 0; i < 4; i++)
            {
                // The for variable i is shared across iterations, so lambdas capturing it would
                // all read 4 after the loop. Each lambda needs its own copy.
                int index = i; //closure
     
                // Exactly four slots, HERO_0 to HERO_3. The label uses i directly because it is
                // formatted now, at registration time.
                SRDebug.Instance.AddSystemInfo(InfoEntry.Create($"HERO_{i}", () =>
                {
                    try
                    {
                        var heroes = MetagameManager.instance.HeroManager.GetAllHeroes();
                        // With two heroes, HERO_0 and HERO_1 show their UniqueId, while HERO_2 and
                        // HERO_3 fail this check and show NO_HERO.
                        if (heroes != null && heroes.Count > index)
                        {
                            Hero hero = heroes[index];
                            return hero.UniqueId;
                        }

                        return "NO_HERO";
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        return "ERROR";
                    }
                }), CATEGORY_GAME); 
            }
            
            //BUILD
            
            VersionInformation versionInfo = VersionInformation.Load();
            
            // The build rows get plain values rather than lambdas. They are captured once here and
            // are not re-read on refresh.
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("VERSION", versionInfo.FullVersion), CATEGORY_BUILD);
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("GIT HASH", versionInfo.ShortHash), CATEGORY_BUILD);
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("Build Time", versionInfo.ShortDate), CATEGORY_BUILD);
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("Flavor", BuildFlavors.config.id), CATEGORY_BUILD);
            
            
            //LANGUAGE
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("CurrentLanguage", () =>
            {
                try
                {
                    return LocalizationManager.instance.currLanguageCode;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return "ERROR";
                }
            }), CATEGORY_LOCALIZATION);
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("DeviceLanguageDetected", () =>
            {
                try
                {
                    return LocalizationManager.GetDefaultLanguageForDevice();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return "ERROR";
                }
            }), CATEGORY_LOCALIZATION);
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("DeviceLanguage", () =>
            {
                try
                {
                    // The device culture name is shown next to the detected language above, so the
                    // two can be compared.
                    return CultureInfo.CurrentUICulture.Name;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return "ERROR";
                }
            }), CATEGORY_LOCALIZATION);
            SRDebug.Instance.AddSystemInfo(InfoEntry.Create("AutoLocalization", () =>
            {
                try
                {
                    return LocalizationManager.USE_AUTO_LOCALIZATION;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return "ERROR";
                }
            }), CATEGORY_LOCALIZATION);
            
            
            for(int i = 0; i < 4; i++)
            {
                // A per-iteration copy again, so that Joy2 reads slot 2 rather than the loop's
                // final value.
                int joyIndex = i; //closure
     
                SRDebug.Instance.AddSystemInfo(InfoEntry.Create($"Joy{joyIndex}", () =>
                {
                    try
                    {
                        string[] joys = Input.GetJoystickNames();
                        // The default keeps the index in the text. With one joystick attached,
                        // Joy0 shows its name while Joy1 to Joy3 show "None (1)" to "None (3)".
                        string info = $"None ({joyIndex})";
                        if (joys.Length > joyIndex)
                        {
                            info = joys[joyIndex];
                        }

                        return info;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        // The index is included so that an error can be traced to its row.
                        return $"Error ({joyIndex})";
                    }
                }), CATEGORY_INPUT); 
            }
            
            //PROFILER STUFF
            foreach (var pi in ProfilerInfoWatcher.Instance.profilers)
            {
                // The profiler list is enumerated once, here, so only profilers present at setup
                // time get rows.
                var info = pi; //closure
                // Three rows are added per profiler: the recorder's last value, max and localMax,
                // each passed through the profiler's own FormatValue.
                SRDebug.Instance.AddSystemInfo(
                    InfoEntry.Create(info.id ?? "", () =>
                    {
                        try
                        {
                            return info.FormatValue(info.profilerRecorder.LastValue);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            return "Error";
                        }
                    }), CATEGORY_PROFILER);
                
                SRDebug.Instance.AddSystemInfo(
                    InfoEntry.Create(info.id+" (Max)", () =>
                    {
                        try
                        {
                            return info.FormatValue(info.max);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            return "Error";
                        }
                    }), CATEGORY_PROFILER);
                
                SRDebug.Instance.AddSystemInfo(
                    InfoEntry.Create(info.id+" (LMax)", () =>
                    {
                        try
                        {
                            return info.FormatValue(info.localMax);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            return "Error";
                        }
                    }), CATEGORY_PROFILER);
            }
            
            //Force updates on opening SRD
            SRDebug.Instance.PanelVisibilityChanged += InstanceOnPanelVisibilityChanged;
        }

        /// <summary>
        /// Subscribed at the end of Setup. When the panel becomes visible, it refreshes the info
        /// tab so that the lambda-backed rows show current values. Hiding the panel does nothing.
        /// </summary>
        private static void InstanceOnPanelVisibilityChanged(bool isvisible)
        {
            try
            {
                if (isvisible)
                {
                    InfoTabController controller = Object.FindObjectOfType<InfoTabController>();
                    // The refresh is skipped when no controller exists or its object is inactive
                    // in the hierarchy.
                    if (controller != null && controller.gameObject.activeInHierarchy)
                    {
                        controller.Refresh();
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so it does not propagate out of the
                // handler.
                Debug.LogException(e);
            }
        }
    }
}
