/*
 * Keeps crash-report metadata describing where the player is in the game. A static hook creates
 * one persistent CrashReportContext object after the first scene loads, unless one already exists.
 * Its Awake records metadata at once and then again on every scene load. Each refresh reads the
 * scene, adventure, map node, encounter, arena state, party, demo flag and build number from
 * whichever managers are available, then writes all eight keys.
 */
using System.Linq;
using System.Text;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Game;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elrizo.Legends.Services.CrashReport
{
    public class CrashReportContext : MonoBehaviour
    {
        /// <summary>
        /// Reused buffer for the party list, cleared before each build.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void AfterSceneLoaded()
        {
            // Skips creation when an instance already exists, which avoids a second object
            // subscribing to sceneLoaded.
            if (FindObjectOfType<CrashReportContext>() == null)
            {
                var go = new GameObject("~CrashReportContext");
                go.AddComponent<CrashReportContext>();
                // Keeps the object, and with it the sceneLoaded subscription, alive across scene
                // changes.
                DontDestroyOnLoad(go);
            }
        }
        
        private void Awake()
        {
            SetMetadata();
            // The Awake call covers the scene that is already loaded, and the subscription covers
            // later loads.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            SetMetadata();
        }

        private void SetMetadata()
        {
            // Nothing is recorded until the platform manager exists and provides a crash report
            // service.
            if (PlatformManager.IsInstanceValid)
            {
                var crashReportService = PlatformManager.Instance.GetService<IServiceCrashReport>();
                if (crashReportService != null)
                {
                    var activeScene = SceneManager.GetActiveScene();
                    string currentScene = activeScene.name;
                    // Any source that is missing leaves its default in place: an empty string, or
                    // "False" for arena.
                    string adventure = "";
                    string nodeId = "";
                    string encounter = "";
                    string arenaOk = false.ToString();
                    string party = "";
                    string demo = BuildFlavors.config.IsDemo().ToString();
                    string buildNumber = "";

                    var utils = PlatformManager.Instance.Utils;
                    if (utils != null)
                    {
                        buildNumber = utils.BuildNumber();
                    }
                    
                    if (LevelManager.IsInstanceValid)
                    {
                        var currEncounter = LevelManager.Instance.GetCurrEncounter();

                        if (currEncounter != null)
                        {
                            encounter = currEncounter.name;
                        }
                    }

                    if (MetagameManager.IsInstanceValid)
                    {
                        var metagameManager = MetagameManager.instance;
                        
                        var gameManager = metagameManager.GameManager;
                        if (gameManager != null)
                        {
                            adventure = gameManager.CurrentAdventure;
                        }
                        
                        var mapManager = metagameManager.MapManager;
                        if (mapManager != null)
                        {
                            var mapStatus = mapManager.LastQuestStatus;
                            if (mapStatus != null)
                            {
                                nodeId = mapStatus.nodeId;
                            }
                        }

                        var arenaManager = metagameManager.ArenaManager;
                        if (arenaManager != null)
                        {
                            arenaOk = arenaManager.IsInArena.ToString();
                        }

                        var heroManager = metagameManager.HeroManager;
                        if (heroManager != null)
                        {
                            sb.Clear();
                            var partyUnits = heroManager.GetPartyUnits();
                            if (partyUnits != null)
                            {
                                // Writes ids comma-separated with no trailing comma; for example,
                                // three units give "a,b,c".
                                for(int i = 0; i < partyUnits.Count; ++i)
                                {
                                    sb.Append(partyUnits[i].id);

                                    if (i < partyUnits.Count - 1)
                                    {
                                        sb.Append(',');
                                    }
                                }
                            }
                            
                            // A null party list yields an empty string.
                            party = sb.ToString();
                        }
                    }
                    
                    // Every key is written on each refresh. A value from an earlier scene is
                    // therefore replaced by the current one or by its default.
                    crashReportService.SetMetadata("scene", currentScene);
                    crashReportService.SetMetadata("adventure", adventure);
                    crashReportService.SetMetadata("node", nodeId);
                    crashReportService.SetMetadata("encounter", encounter);
                    crashReportService.SetMetadata("arena", arenaOk);
                    crashReportService.SetMetadata("party", party);
                    crashReportService.SetMetadata("demo", demo);
                    crashReportService.SetMetadata("buildNumber", buildNumber);
                }
            }
        }
    }
}
