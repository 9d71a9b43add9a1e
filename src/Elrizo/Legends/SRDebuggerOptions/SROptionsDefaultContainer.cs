/*
 * Collects the options and actions for the in-game debug panel. Most members read or change live
 * game state through global instances such as Stage, MetagameManager, LevelManager and
 * RandomPeriodicSpawner, so each one expects the matching fight or map scene to be loaded. The
 * constructor first loads persisted values through LoadDefaultsFromEditorPrefs, then sets values
 * that last only for this session. Persisted options write to UserSettings in their setters, so a
 * change survives a restart. Read-only values that change elsewhere (Dijkstra stats, the cinematic
 * break state, texture totals) are announced through OnPropertyChanged so the panel reads them
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Game.Units.Abilities;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.View.Game.Order;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.Services.Persistence;
using Elrizo.AssetBundles;
using Elrizo.Legends.Utils;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using JetBrains.Annotations;

namespace Elrizo.Legends.SRDebuggerOptions
{
    
    /// <summary>
    /// Holds the state behind the debug panel and raises PropertyChanged so bound views pick up
    /// values that change outside a setter.
    /// </summary>
    public class SROptionsDefaultContainer
        : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with a property name so that listeners re-read that property; nothing is raised
        /// unless a member calls OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool TilemapHack { get; set; } = true;

        public bool registeredInSROptions;

        /// <summary>
        /// Cache of the "ShadowGO" objects that OnOffShadow toggles; stays null until the first
        /// toggle.
        /// </summary>
        private List<GameObject> shadows;

        private const string USE_AI_FOR_PLAYERS_EDITOR_PREF = "ElrizoUseNewAIForPlayersEditorPref";
        /// <summary>
        /// Backs UseNewAIForPlayers; it is kept only in memory and is false at start, because
        /// nothing here writes it to UserSettings or reads it from there.
        /// </summary>
        private bool useNewAIForPlayers;

        private bool logAIThinking;
        private const string LOG_AI_THINKING_EDITOR_PREF = "ElrizoLogAIThinkingEditorPref";
        
        private bool useFastForward;
        
        private bool showFPS;
        
        /// <summary>
        /// Backs gridSizeScale; the constructor sets it to 1.
        /// </summary>
        private float _gridSizeScale;
        private bool _showHexaItemPassableStatus;
        private bool _showDebugHexas;
        /// <summary>
        /// Set by BreakCinematic and cleared by ContinueCinematic, always together with
        /// cinematicBreakReason.
        /// </summary>
        private bool inCinematicBreak;
        private string cinematicBreakReason;
        
        private const string QUEST_ASSIGNMENT_STRATEGY_EDITOR_PREF = "ElrizoQuestAsginmentStrategyEditorPref";
        /// <summary>
        /// Loaded in LoadDefaultsFromEditorPrefs with "questAssigner-default" as the fallback, and
        /// saved again on every set.
        /// </summary>
        private string questAssignmentStrategy;
        
        private const string QUEST_ASSIGNMENT_PARTY_EDITOR_PREF = "ElrizoQuestAsginmentPartyEditorPref";
        private string questAssignmentParty;
        
        private const string PARTY_IAP_STATUS = "ElrizoPartyIAPStatusEditorPref";
        private string partyIAPStatus;
        
        private const string SKIP_FIGHT_CHEAT_ENABLED_EDITOR_PREF = "ElrizoSkipFightCheatEnabledEditorPref";
        /// <summary>
        /// Persisted as 1 or 0 under SKIP_FIGHT_CHEAT_ENABLED_EDITOR_PREF; a missing key reads as
        /// 0, so the cheat starts off.
        /// </summary>
        private bool skipFightCheat;
        /// <summary>
        /// Session-only; turning it on also turns on and persists skipFightCheat through the
        /// SkipFightCheat property.
        /// </summary>
        private bool skipFightCheatAutoWin;
        
        private const string USE_NEW_MAP_LOGIC_EDITOR_PREF = "ElrizoUserNewMapLogicEditorPref";
        private bool useNewMapLogic;
        
        private bool showLifebarOnlyLess50Perc;

        /// <summary>
        /// Persisted values are loaded first, and then the session-only values are assigned.
        /// SkipFightCheatAutoWin = false goes through its setter, which only touches SkipFightCheat
        /// when the new value is true, so the persisted skip-fight flag keeps its loaded value.
        /// </summary>
        public SROptionsDefaultContainer()
        {
            //Load default values from player prefs
            LoadDefaultsFromEditorPrefs();

            gridSizeScale = 1;

            GridTestHeight = 22;
            GridTestWidth = 26;
            DijkstraEncounterBlockOptimization = true;

            ChallengeCheats = false;
            AutoRecordScreenshots = false;

            SkipFightCheatAutoWin = false;
            
            // Whole seconds since the Unix epoch at construction. DumpTextures uses it as a folder
            // name, so every dump from one run lands under the same folder.
            SESSIONGUID = Util.UnixEpochNowSeconds().ToString();
            WAIT_ON_TRANSITION = false;
            DUMP_ON_TRANSITION = false;
        }

        public Color debugGridNeutralColor = new Color(255f, 255f, 255f, 0.2f);
        public Color debugGridPassableColor = new Color(0f, 255f, 0f, 0.8f);
        public Color debugGridNotPassableColor = new Color(255f, 0f, 0f, 0.8f);
        public Color debugGridHasObstacleColor = new Color(255f, 255f, 0f, 0.8f);
        public Color debugGridNotActiveColor = new Color(255f, 0f, 255f, 0.8f);

        /// <summary>
        /// Writes straight through to QualitySettings, so FreeFPS and other code changing vSync
        /// show up here too.
        /// </summary>
        public int VSyncCount
        {
            get { return QualitySettings.vSyncCount; }
            set { QualitySettings.vSyncCount = value; }
        }

        public bool AutoRecordScreenshots { get; set; }

        public void ForceRecordScreenshot()
        {
            // Passes true to the save manager for a screenshot on demand, alongside the
            // AutoRecordScreenshots switch.
            MetagameManager.instance.SaveGameManager.SaveHistoryScreenshot(true);
        }

        public int Units
        {
            // Reads the live list each time; there is no cached count.
            get { return Stage.instance.units.Count;}
        }

        /// <summary>
        /// Logs each unit's stats under its GameObject name; units with no view are skipped.
        /// </summary>
        public void LogStats()
        {
            foreach (Unit unit in Stage.instance.units)
            {
                if (unit.unitView != null)
                {
                    Debug.LogFormat("Unit: {0} \n {1}", unit.unitView.gameObject.name, unit.stats);
                }
            }
        }

        /// <summary>
        /// Hits every unit in the BadSide or OwnSide group that lacks the NON_TARGETABLE state with
        /// 10000 true damage, using the active initiative unit as the source. It loops over a copy
        /// of the unit list so the loop is not disturbed if DoHit changes Stage.instance.units.
        /// </summary>
        public void KillAllEnemies()
        {
            foreach (Unit unit in Stage.instance.units.ToList())
            {
                if (unit.unitGroup == UnitGroup.BadSide || unit.unitGroup == UnitGroup.OwnSide)
                {
                    if (!unit.states.IsOn("NON_TARGETABLE"))
                    {
                        Stage.instance.DoHit(UnitsDebugKillDestroy.CheatHitExecution(unit, Stage.instance.initiative.ActiveUnit, 10000, DamageType.DAMAGE_TRUE));
                    }
                }
            }
        }

        /// <summary>
        /// Same 10000 true-damage hit as KillAllEnemies but only for OwnSide units, and without the
        /// NON_TARGETABLE filter, so those units are hit too.
        /// </summary>
        public void KillAllHeroes()
        {
            foreach (Unit unit in Stage.instance.units.ToList())
            {
                if (unit.unitGroup == UnitGroup.OwnSide)
                {
                    Stage.instance.DoHit(UnitsDebugKillDestroy.CheatHitExecution(unit, Stage.instance.initiative.ActiveUnit, 10000, DamageType.DAMAGE_TRUE));
                }
            }
        }

        /// <summary>
        /// When a FightTesterOverride exists, its test case restarts instead; the return keeps the
        /// LevelManager encounter from restarting as well.
        /// </summary>
        public void RestartRoom()
        {
           if (MonoSingleton<FightTesterOverride>.IsInstanceValid)
           {
               MonoSingleton<FightTesterOverride>.Instance.RestartCase();
               return;
           }

           MonoSingleton<LevelManager>.Instance.RestartEncounter();
        }

        /// <summary>
        /// Reuses the first CombatLogWindow in the scene. Only when none exists does it instantiate
        /// the "CombatLogGUI" prefab from the "scenario" bundle, then it fills the window with the
        /// full combat log text.
        /// </summary>
        public void PrintCombatLog()
        {
            string log = CombatLog.instance.Log();

            CombatLogWindow window = UnityEngine.Object.FindObjectOfType<CombatLogWindow>();

            if (window == null)
            {
                window = UnityEngine.Object.Instantiate<GameObject>(AssetBundleManager.LoadAsset<GameObject>("scenario", "CombatLogGUI")).GetComponent<CombatLogWindow>();
            }

            window.text.SetText(log);
        }

        /// <summary>
        /// Toggles between 30 and 60: 30 becomes 60, and any other value, including 60 and the -1
        /// set by FreeFPS, becomes 30.
        /// </summary>
        public void SetFPS_30_60()
        {
            Application.targetFrameRate = Application.targetFrameRate == 30 ? 60 : 30;
        }
        
        /// <summary>
        /// A value of -1 asks for the platform default rate. vSync is turned off because Unity
        /// ignores targetFrameRate while vSyncCount is above zero.
        /// </summary>
        public void FreeFPS()
        {
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 0;
        }

        public void OnOffShadow()
        {
            // The list is filled once and reused until all its objects are destroyed.
            // FindGameObjectsWithTag does not return inactive objects, so searching again after
            // hiding them would miss them and they could not be turned back on. Objects tagged
            // after the first call are never included.
            shadows?.RemoveAll(o => o == null);
            if (shadows == null || shadows.Count == 0)
            {
                shadows = GameObject.FindGameObjectsWithTag("ShadowGO").ToList();
            }
            
            // Each object flips relative to its own state, so objects that were mixed before stay
            // mixed after the toggle.
            shadows.ForEach(o => o.SetActive(!o.activeSelf));
        }

        public void ZBlockerOnOff()
        {
            // Acts on the first StaticZBlockerManager found; it is not checked for null.
            UnityEngine.Object.FindObjectOfType<StaticZBlockerManager>().SwapMesh();
        }

        /// <summary>
        /// Drops every loaded asset bundle, then loads the meta-game scene from the "scenes"
        /// bundle.
        /// </summary>
        public void UnloadEverything()
        {
            AssetBundleManager.UnloadAllAssetBundles();
            AssetBundleManager.LoadScene("scenes", "KRLegendsMetaGame", false);
        }

        /// <summary>
        /// Each canvas flips independently: an alpha of exactly 0 becomes 1, and any other alpha,
        /// such as 0.5, becomes 0.
        /// </summary>
        public void HUDOnOff()
        {
            CanvasGroup hud_c = GameObject.Find("CanvasHUDBars").GetComponent<CanvasGroup>();
            hud_c.alpha = hud_c.alpha == 0f ? 1 : 0;

            CanvasGroup screenHud_c = GameObject.Find("ScreenHUD").GetComponent<CanvasGroup>();
            screenHud_c.alpha = screenHud_c.alpha == 0f ? 1 : 0;
        }

        public void LogBreadcrumbs()
        {
            // Flips the same static flag that LogBreadcrumbsL exposes as a checkbox.
            AbilityActionDebugHelper.printBreadcrumbsOnExecute = !AbilityActionDebugHelper.printBreadcrumbsOnExecute;
        }

        /// <summary>
        /// Checkbox view of AbilityActionDebugHelper.printBreadcrumbsOnExecute; it has no backing
        /// field of its own.
        /// </summary>
        public bool LogBreadcrumbsL
        {
            get
            {
                return AbilityActionDebugHelper.printBreadcrumbsOnExecute;
            }
            set
            {
                AbilityActionDebugHelper.printBreadcrumbsOnExecute = value;
            }
        }
        
        /// <summary>
        /// Integer prefs are read as booleans with "&gt; 0". Missing keys give: skip-fight off, new
        /// map logic on, sound and music on at volume 1, and last-known volumes of 1. Fields are
        /// assigned directly rather than through the properties, so loading does not write anything
        /// back to UserSettings.
        /// </summary>
        public void LoadDefaultsFromEditorPrefs()
        {
            questAssignmentStrategy = UserSettings.Get(QUEST_ASSIGNMENT_STRATEGY_EDITOR_PREF, "questAssigner-default");
            skipFightCheat = UserSettings.Get(SKIP_FIGHT_CHEAT_ENABLED_EDITOR_PREF, 0) > 0;
            useNewMapLogic = UserSettings.Get(USE_NEW_MAP_LOGIC_EDITOR_PREF, 1) > 0;

            isSoundFXOn = UserSettings.Get(SOUNDFX_SETUP_EDITOR_PREF, 1) > 0;
            soundFXVolume = UserSettings.Get(SOUNDFX_VOLUME_EDITOR_PREF, 1f); 
            lastKnownSoundFxVolume = UserSettings.Get(LAST_KNOWN_SOUNDFX_VOLUME_EDITOR_PREF, 1f);

            isMusicOn = UserSettings.Get(MUSIC_SETUP_EDITOR_PREF, 1) > 0;
            musicVolume = UserSettings.Get(MUSIC_VOLUME_EDITOR_PREF, 1f); 
            lastKnownMusicVolume = UserSettings.Get(LAST_KNOWN_MUSIC_VOLUME_EDITOR_PREF, 1f);

            // After loading, "off" and "volume 0" are made to agree. For example, a stored music
            // flag of 1 with a stored volume of 0 loads as music off with volume 0, and a flag of
            // 0 with a volume of 0.7 loads as off with volume 0.
            if (!isMusicOn || musicVolume == 0f)
            {
                musicVolume = 0;
                isMusicOn = false;
            }

            if (!isSoundFXOn || soundFXVolume == 0f)
            {
                soundFXVolume = 0;
                isSoundFXOn = false;
            }
        }
        
        public bool UseNewAIForPlayers
        {
            get => useNewAIForPlayers;
            set => useNewAIForPlayers = value;
        }

        public bool LogAIThinking
        {
            get => logAIThinking;
            set => logAIThinking = value;
        }

        /// <summary>
        /// For each unit, lists every other unit sorted nearest first. Distance is the length of
        /// the position difference after UndoGamePerspective, so it is not the raw on-screen
        /// offset. Everything goes into one log entry.
        /// </summary>
        public void PrintDistanceBetweenAllUnits()
        {
            StringBuilder builder = new StringBuilder();
            foreach (Unit unit in Stage.instance.units)
            {
                builder.AppendFormat("Unit: {0}\n", unit);
                Stage.instance.units.Where(arg => arg != unit).Select(arg => new {u = arg, d = (arg.position - unit.position).UndoGamePerspective().magnitude}).OrderBy(arg => arg.d).ToList().ForEach(obj => builder.AppendFormat("\t{0} - {1}\n", obj.d, obj.u));
            }
            Debug.LogFormat("DISTANCES: \n{0}", builder.ToString());
        }

        /// <summary>
        /// Sets both health and health_max to 10000, so OwnSide units end up at full health with
        /// the raised cap.
        /// </summary>
        public void CheatPlayerLifeOnly()
        {
            Stage.instance.units.ForEach(unit =>
                {
                    if (unit.unitGroup == UnitGroup.OwnSide)
                    {
                        unit.stats.SetStatValue("health", 10000f);
                        unit.stats.SetStatValue("health_max", 10000f);
                    }
                });
        }

        /// <summary>
        /// Uses "not OwnSide", so every other group is buffed, not only BadSide.
        /// </summary>
        public void CheatEnemyLifeOnly()
        {
            Stage.instance.units.ForEach(unit =>
            {
                if (unit.unitGroup != UnitGroup.OwnSide)
                {
                    unit.stats.SetStatValue("health", 10000f);
                    unit.stats.SetStatValue("health_max", 10000f);
                }
            });
        }

        public void ReviveHeroes()
        {
            Stage.instance.ReviveHeroes();
        }
        
        /// <summary>
        /// Reads -1 when no RandomPeriodicSpawner exists, and writes are dropped in that case.
        /// </summary>
        [Category("RandomPeriodicSpawner")]
        public int MinGood
        {
            get => RandomPeriodicSpawner.instance != null ? RandomPeriodicSpawner.instance.minGoods : -1;
            set
            {
                if (RandomPeriodicSpawner.instance != null)
                {
                    RandomPeriodicSpawner.instance.minGoods = value;
                }
            }
        }

        [Category("RandomPeriodicSpawner")]
        public int MinBads
        {
            get => RandomPeriodicSpawner.instance != null ? RandomPeriodicSpawner.instance.minBads : -1;
            set
            {
                if (RandomPeriodicSpawner.instance != null)
                {
                    RandomPeriodicSpawner.instance.minBads = value;
                }
            }
        }

        [Category("RandomPeriodicSpawner")]
        public bool WeakUnits
        {
            // Reads false when there is no spawner, and writes are dropped in that case.
            get => RandomPeriodicSpawner.instance != null && RandomPeriodicSpawner.instance.ensureWeakUnits;
            set
            {
                if (RandomPeriodicSpawner.instance != null)
                {
                    RandomPeriodicSpawner.instance.ensureWeakUnits = value;
                }
            }
        }

        [Category("RandomPeriodicSpawner")]
        public bool UseOldEncounter { get; set; }

        /// <summary>
        /// Sets the global Time.timeScale, which affects the whole game and not only the spawner
        /// despite its category.
        /// </summary>
        [Category("RandomPeriodicSpawner")]
        public float TimeScale
        {
            get => Time.timeScale;
            set
            {
                Time.timeScale = value;
            }
        }
        
        
        [Category("RandomPeriodicSpawner")]
        public bool LogRandomSpawner
        {
            get => RandomPeriodicSpawner.instance != null && RandomPeriodicSpawner.instance.LogEnabled;
            set
            {
                if (RandomPeriodicSpawner.instance != null)
                {
                    RandomPeriodicSpawner.instance.LogEnabled = value;
                }
            }

        }

        /// <summary>
        /// Last value written to ForceHealthPercent, stored unclamped; health is only changed at
        /// the moment of setting and is not tracked afterwards.
        /// </summary>
        private float forcedHealthPercent = 1.0f;
        
        
        /// <summary>
        /// The NumberRange attribute limits the panel slider to 0..1, but the setter itself treats
        /// the two scenes differently.
        /// </summary>
        [SROptions.NumberRange(0, 1)]
        public float ForceHealthPercent
        {
            get => forcedHealthPercent;
            set
            {
                // In the map scene, every hero definition gets health = health_max × value with no
                // clamp; for example, health_max 800 and value 0.25 give 200.
                if (MonoSingleton<NewMapManagerComponent>.IsInstanceValid)
                {
                    foreach (Hero hero in MetagameManager.instance.HeroManager.GetAllHeroes())
                    {
                        float dest =  hero.heroDefinition.stats.GetStatValue("health_max") * value;    
                        hero.heroDefinition.stats.SetStatValue("health", dest);
                    }
                }
                else
                {
                    // In a fight, only units that are not DEAD, NON_TARGETABLE or SUMMONED are
                    // changed. The value is clamped to 0..1, so 1.5 gives full health_max. Raising
                    // UnitStatsChangedEvent for each unit lets listeners refresh.
                    foreach (Unit unit in Stage.instance.units.Where(unit => !unit.states.IsOn("DEAD") && !unit.states.IsOn("NON_TARGETABLE") && !unit.states.IsOn("SUMMONED")))
                    {
                        unit.stats.SetStatValue("health", unit.stats.GetStatValue("health_max")*Mathf.Clamp01(value));
                        Events.instance.Raise(new UnitStatsChangedEvent(unit));
                    }
                }
                forcedHealthPercent = value;
            }
        }
        
        public bool UseFastForward
        {
            get => useFastForward;
            set
            {
                // Shows or hides the control on the first TimeCheatComponent found before the flag
                // is stored.
                UnityEngine.Object.FindObjectOfType<TimeCheatComponent>().ShowHideFastForward(value);
                useFastForward = value;
            }
        }

        public bool ShowFPS
        {
            get => showFPS;
            set
            {
                showFPS = value;
                ProfilerFPSLabel component = UnityEngine.Object.FindObjectOfType<ProfilerFPSLabel>();
                // Enabling or disabling the label component starts or stops it. On disable the
                // text is cleared, so the last reading does not stay on screen.
                component.enabled = showFPS;
                if (!showFPS)
                {
                    component._text.text = "";
                }
            }
        }
        
        /// <summary>
        /// Parameterless entry point that logs the texture list without saving a file.
        /// </summary>
        public void CheckResources2()
        {
            CheckResources();
        }
        
        public void CheckResourcesSaving()
        {
            // Seconds since the Unix epoch as a double, so the file name
            // "loadedTextures-<seconds>.txt" keeps any fractional part.
            double ts = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            string fileName = System.IO.Path.Combine(MetagameManager.instance.SaveGameManager.GetHistoryParentFolder,String.Concat("loadedTextures-",ts.ToString() ,".txt"));
            CheckResources(fileName);
        }
        
        /// <summary>
        /// Builds one CSV-style line per loaded texture: native pointer, quoted name, width,
        /// height, type, size in MB and a render-texture flag. Everything goes to the log, and to
        /// fileName as well when one is given.
        /// </summary>
        public void CheckResources(string fileName = null)
        {
            Texture[] textures = Resources.FindObjectsOfTypeAll<Texture>();

            string info = string.Join("\n", textures.Select(arg =>
            {
                string type = "UNKNOWN";

                Texture2D t2d = arg as Texture2D;
                RenderTexture rt = arg as RenderTexture;
                int bitsPerPixel = 0;
                bool isRenderTexture = false;
                // Only non-render textures keep "UNKNOWN" as their type; Texture2D instances still
                // get a bits-per-pixel value from the texture format.
                if (t2d != null)
                {
                    bitsPerPixel = Util.BitsPerPixel(t2d.format);
                }

                if (rt != null)
                {
                    type = rt.format.ToString(); 
                    isRenderTexture = true;
                    // Among render textures, only ARGB32 has a known size here; any other format
                    // is given -1 bits, so its size comes out negative.
                    if (rt.format == RenderTextureFormat.ARGB32)
                    {
                        bitsPerPixel = 32;
                    }
                    else
                    {
                        bitsPerPixel = -1;
                    }
                }


                // Size in MB is width × height × bits / (8 × 1024 × 1024); for example, 1024 ×
                // 1024 at 32 bits gives 4.
                float size = arg.width * arg.height * bitsPerPixel / (1024f * 1024f * 8);
                return $"{arg.GetNativeTexturePtr()},\"{arg.name}\",{arg.width},{arg.height},{type},{size},{isRenderTexture}";
            }));
            Debug.LogFormat("Textures\n{0}", info);

            if (fileName != null)
            {
                Debug.LogFormat("Saving Texture Data to :{0}", fileName);
                System.IO.File.WriteAllText(fileName, info);
            }
        }

        /// <summary>
        /// Writes every Texture2D as a PNG under &lt;history
        /// parent&gt;/TextureDumps/&lt;SESSIONGUID&gt;/&lt;seconds&gt;-&lt;scene&gt;, plus a
        /// DumpLog.txt. Each texture is copied on the GPU into a temporary ARGB32 render texture
        /// and read back. This also covers textures whose pixels cannot be read directly on the
        /// CPU.
        /// </summary>
        public void DumpTextures()
        {            
            Texture[] textures = Resources.FindObjectsOfTypeAll<Texture>();
            string PATH = MetagameManager.instance.SaveGameManager.GetHistoryParentFolder;
            PATH = System.IO.Path.Combine(PATH,"TextureDumps");
            PATH = System.IO.Path.Combine(PATH,SESSIONGUID);
            PATH = System.IO.Path.Combine(PATH,Util.UnixEpochNowSeconds().ToString() + "-" + SceneManager.GetActiveScene().name );
            System.IO.Directory.CreateDirectory(PATH);
            
            StringBuilder log = new StringBuilder();
            
            // The active render texture is saved so it can be restored after the loop, which
            // changes RenderTexture.active for every texture.
            RenderTexture previousActive = RenderTexture.active;
                
            
            
            foreach (Texture texture in textures)
            {
                Texture2D targetTexture = texture as Texture2D;
                if (targetTexture)
                {
                    
                    RenderTexture renderTexture = RenderTexture.GetTemporary(targetTexture.width, targetTexture.height, 0, RenderTextureFormat.ARGB32);
                    Texture2D readableText = null;
                    
                    try
                    {
                        log.AppendFormat("Dumping texture: {0}\n", targetTexture.name);
                        
                        // ReadPixels copies from RenderTexture.active, so the temporary target
                        // must be active before the read further down.
                        RenderTexture.active = renderTexture;
                        Graphics.SetRenderTarget(renderTexture);
                        GL.Clear(true, true, new Color(0,0,0,0));
                        Graphics.Blit(targetTexture, renderTexture);
        
                        readableText = new Texture2D(targetTexture.width, targetTexture.height, TextureFormat.ARGB32, false);
                        readableText.ReadPixels(new Rect(0, 0, targetTexture.width, targetTexture.height), 0, 0);
                        readableText.Apply();

                        int suffix = 1;
                        string outfileNameWithoutExtension = targetTexture.name;
                        if (String.IsNullOrEmpty(outfileNameWithoutExtension))
                        {
                            outfileNameWithoutExtension = "XXXXXXTextureNameMissing";
                        }
                            
                        string format = targetTexture.format.ToString(); 
                        // The texture format goes into the file name, giving
                        // "<name>__F__<format>".
                        outfileNameWithoutExtension = String.Concat(outfileNameWithoutExtension,"__F__",format);
                        string preOutfile = System.IO.Path.Combine(PATH, outfileNameWithoutExtension);
                        string outfile = preOutfile + ".png";
                        // Name clashes get a numbered suffix: the first file is name.png, then
                        // name__1.png, name__2.png and so on.
                        while (System.IO.File.Exists(outfile))
                        {
                            outfile = preOutfile +  "__" + suffix + ".png";
                            suffix++;
                        }
                        System.IO.File.WriteAllBytes(outfile, readableText.EncodeToPNG());
                        log.AppendFormat("Dumped texture: {0} to {1}\n", outfileNameWithoutExtension, outfile);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        log.AppendFormat("ERROR: {0}", e.Message);
                    }
                    finally
                    {
                        // Runs on success and on failure, so each temporary render texture is
                        // returned to the pool and each readback texture is destroyed.
                        if (renderTexture != null)
                        {
                            RenderTexture.ReleaseTemporary(renderTexture);
                        }
                        if (readableText != null)
                        {
                            UnityEngine.Object.DestroyImmediate(readableText);
                        }
                    }
                }
            }
            RenderTexture.active = previousActive;
            
            System.IO.File.WriteAllText(System.IO.Path.Combine(PATH, "DumpLog.txt"), log.ToString());
            Debug.LogFormat("Dumped textures\n{0}", log.ToString());
        }
        
        public void PreloadFX()
        {
            // Passes the manager's own fxMegaPrefabs list back to it for preloading.
            MonoSingleton<FXManager>.Instance.InstantiateDummyPreloadedFX(MonoSingleton<FXManager>.Instance.fxMegaPrefabs);
        }
        
        /// <summary>
        /// The panel steps this value by 0.1; the constructor sets it to 1.
        /// </summary>
        [Category("GRID"), SROptions.Increment(0.1)]
        public float gridSizeScale
        {
            get => _gridSizeScale;
            set => _gridSizeScale = value;
        }
        
        [Category("GRID")]
        public void RecalculateHexaGrid()
        {
            // Does nothing when no LevelManager is in the scene.
            LevelManager manager = UnityEngine.Object.FindObjectOfType<LevelManager>();
            if (manager != null)
            {
                manager.RecreateHexaGrid();
            }
        }

        [Category("GRID")]
        public bool showHexaItemPassableStatus
        {
            get => _showHexaItemPassableStatus;
            set => _showHexaItemPassableStatus = value;
        }
        
        [Category("GRID")]
        public bool showDebugHexas
        {
            get => _showDebugHexas;
            // The flag is always stored, but it is pushed to every hex view only in play mode,
            // because Stage.instance and the board are only used on that path.
            set
            {
                _showDebugHexas = value;
                if (Application.isPlaying)
                {
                    foreach (HexGridItem<GameHexGridItemData> hexGridItem in Stage.instance.board.HexGrid.mapData)
                    {
                        hexGridItem.data.view.SetStatusDebug(_showDebugHexas);
                    }
                }
            }
        }
        
        [Category("GRIDTEST")]
        public void LoadGridTestScene()
        {
            // Loads through SceneManager by name instead of through the asset bundles used
            // elsewhere in this class.
            SceneManager.LoadScene("HexGridTest");
        }
        
        [Category("GRIDTEST")]
        public int GridTestWidth { get; set; }
        [Category("GRIDTEST")]
        public int GridTestHeight { get; set; }
        
        /// <summary>
        /// The three Dijkstra values are read live from the shared dijkstra object; the panel only
        /// sees new values after UpdatedDijkstraInfo raises change events.
        /// </summary>
        [Category("Dijkstra")]
        public double LastTimeToCalculate
        {
            get => InterfaceDataRepository.instance.dijkstra.lastTimeToCalculate;
        }

        [Category("Dijkstra")]
        public double NodesExplored
        {
            get => InterfaceDataRepository.instance.dijkstra.nodesEvaluated;
        }

        [Category("Dijkstra")]
        public double MaxFringeSize
        {
            get => InterfaceDataRepository.instance.dijkstra.maxFringeSize;
        }
        
        [Category("Dijkstra")]
        public void RecalculateDijkstra()
        {
            // Starts the search from the hex of the unit whose turn it currently is.
            InterfaceDataRepository.instance.dijkstra.Calculate(Stage.instance.initiative.ActiveUnit.HexGridItem);
        }

        /// <summary>
        /// Works as a toggle. If any "DijkstraDebug" objects exist, they are destroyed and nothing
        /// is drawn. Otherwise one flattened red sphere is placed on each explored hex and moved to
        /// the Fog layer. Each sphere is half the board's x size and its y scale is halved.
        /// </summary>
        [Category("Dijkstra")]
        public void ShowExploredNodes()
        {
            IEnumerable<GameObject> objs = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.name == "DijkstraDebug");

            if (objs.Any())    
            {
                objs.ForEach(o => UnityEngine.Object.Destroy(o));
                return;
            }
            
            foreach (HexGridItem<GameHexGridItemData>  item in InterfaceDataRepository.instance.dijkstra.exploredHexes)
            {
                var debugSphere = Util.DebugSphere(item.data.position,Stage.instance.board.size.x*0.5f, Color.red, 0);
                debugSphere.transform.localScale = new Vector3(1, 0.5f, 1);
                debugSphere.name = "DijkstraDebug";
                debugSphere.transform.position = NewLayerManager.GetLayeredPosition(Layer.LayerName.Fog, debugSphere.transform.position, 0);
            }
        }
        
        [Category("Dijkstra")]
        public bool DijkstraEncounterBlockOptimization { get; set; }

        /// <summary>
        /// Despite its name, this forces the optimization flag to true while
        /// UpdateHexGridEncounterBlocks(false) runs, then puts the earlier value back.
        /// </summary>
        [Category("Dijkstra")]
        public void DisableEncounterblockOptimization()
        {
            bool pre = DijkstraEncounterBlockOptimization;
            DijkstraEncounterBlockOptimization = true;
            MonoSingleton<LevelManager>.Instance.UpdateHexGridEncounterBlocks(false);
            DijkstraEncounterBlockOptimization = pre;
        }

        /// <summary>
        /// Raises change events for the three read-only Dijkstra stats so the panel reads them
        /// again after a calculation.
        /// </summary>
        public void UpdatedDijkstraInfo()
        {
            OnPropertyChanged("MaxFringeSize");
            OnPropertyChanged("NodesExplored");
            OnPropertyChanged("LastTimeToCalculate");
        }
        
        [Category("Save")]
        public void ClearSave()
        {
            // File.Delete does not throw when the file is missing, so clearing twice is harmless.
            System.IO.File.Delete(Application.persistentDataPath + "/savegame.json");
        }

        [Category("Save")]
        public void Save()
        {
            MetagameManager.instance.SaveGameManager.Save();
        }

        [Category("Save")]
        public string HistoryMetadataDescription { get; set; }
        
        [Category("Save")]
        public void SaveHistoryMetadata()
        {
            // Passes along whatever text is currently in HistoryMetadataDescription, null
            // included.
            MetagameManager.instance.SaveGameManager.SaveHistoryMetadata(HistoryMetadataDescription);
        }
        
        [Category("Save")]
        public void LoadSavegameExplorer()
        {
            AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("savegameExplorer"), false);
        }

        [Category("Cinematics")]
        public bool CinematicInBreak => inCinematicBreak;

        [Category("Cinematics")]
        public string CinematicInBreakReason => cinematicBreakReason;

        [Category("Cinematics")]
        public void ContinueCinematic()
        {
            inCinematicBreak = false;
            cinematicBreakReason = null;
            RefreshBreakCinematicInfo();
        }

        /// <summary>
        /// Stores the reason and sets the break flag, then notifies the panel; ContinueCinematic
        /// clears both and notifies again.
        /// </summary>
        public void BreakCinematic(string reason)
        {
            cinematicBreakReason = reason;
            inCinematicBreak = true;
            RefreshBreakCinematicInfo();
        }

        private void RefreshBreakCinematicInfo()
        {
            OnPropertyChanged("CinematicInBreakReason");
            OnPropertyChanged("CinematicInBreak");
            
        }

        [Category("MapCheats")]
        public bool ChallengeCheats { get; set; }
        
        [Category("MapCheats")]
        public void AddFame()
        {
            // Each Add cheat adds a fixed 5 through the guild manager.
            MetagameManager.instance.GuildManager.AddFame(5);
        }

        [Category("MapCheats")]
        public void AddLoot()
        {
            MetagameManager.instance.GuildManager.AddLoot(5);
        }
        
        [Category("MapCheats")]
        public void AddFood()
        {
            MetagameManager.instance.GuildManager.AddFood(5);
        }

        [Category("MapCheats")]
        public void AddGems()
        {
            MetagameManager.instance.GuildManager.AddGems(5);
        }

        [Category("MapCheats")]
        public int DarknessCounter
        {
            // Passes straight through to the map manager's counter, with no local copy.
            get => MetagameManager.instance.MapManager.DarknessCounter;
            set => MetagameManager.instance.MapManager.DarknessCounter = value;
        }

        [Category("MapCheats")]
        public int DarknessLevel
        {
            get => MetagameManager.instance.MapManager.DarknessLevel;
            set => MetagameManager.instance.MapManager.DarknessLevel = value;
        }
        
        [Category("MapCheats")]
        public string QuestAssignmentStrategy
        {
            get => questAssignmentStrategy;
            set
            {
                questAssignmentStrategy = value;
                UserSettings.Set(QUEST_ASSIGNMENT_STRATEGY_EDITOR_PREF, questAssignmentStrategy);
            }
        }

        [Category("MapCheats")]
        public string QuestAssignmentParty
        {
            get => questAssignmentParty;
            set
            {
                questAssignmentParty = value;
                UserSettings.Set(QUEST_ASSIGNMENT_PARTY_EDITOR_PREF, questAssignmentParty);
            }
        }
        
        [Category("MapCheats")]
        public string PartyIAPStatus
        {
            get => partyIAPStatus;
            set
            {
                partyIAPStatus = value;
                UserSettings.Set(PARTY_IAP_STATUS, partyIAPStatus);
            }
        }

        [Category("MapCheats")]
        public bool SkipFightCheat
        {
            get => skipFightCheat;
            set
            {
                skipFightCheat = value;
                UserSettings.Set(SKIP_FIGHT_CHEAT_ENABLED_EDITOR_PREF, skipFightCheat ? 1 : 0);
            }
        }
        
        /// <summary>
        /// Turning this on also turns on SkipFightCheat and persists it. Turning it off leaves
        /// SkipFightCheat unchanged, and this flag itself is not persisted.
        /// </summary>
        [Category("MapCheats")]
        public bool SkipFightCheatAutoWin
        {
            get => skipFightCheatAutoWin;
            set
            {
                skipFightCheatAutoWin = value;
                if (skipFightCheatAutoWin)
                {
                    SkipFightCheat = true;
                }
            }       
        }

        /// <summary>
        /// Persisted as 1 or 0; a missing key loads as on.
        /// </summary>
        [Category("MapCheats")]
        public bool UseNewMapLogic
        {
            get => useNewMapLogic;
            set
            {
                useNewMapLogic = value;
                UserSettings.Set(USE_NEW_MAP_LOGIC_EDITOR_PREF, useNewMapLogic ? 1 : 0);
            }
        }
        
        [Category("MapCheats")]
        public string replaceQuestCandidate { get; set; }
        /// <summary>
        /// Looks up the quest definition whose id is in replaceQuestCandidate and puts it on the
        /// currently selected map spot. It then resets the spot's quest status, saves, and restarts
        /// the map game logic. It needs both a selected spot and a valid id.
        /// </summary>
        [Category("MapCheats")]
        public void ReplaceQuest()
        {
            MapNodeDataComponent selectedQuestSpot = MonoSingleton<NewMapManagerComponent>.Instance.spotNodeSelected;
            MapQuestDefinition newQuestDefinition = MetagameManager.instance.MapManager.GetMapQuestDefinition(replaceQuestCandidate);

            selectedQuestSpot.runtime.questDefinition = newQuestDefinition;
            selectedQuestSpot.runtime.questStatus.quest = newQuestDefinition;
            selectedQuestSpot.runtime.questStatus.questName = newQuestDefinition.id;
            selectedQuestSpot.runtime.questStatus.Reset();
            MetagameManager.instance.SaveGameManager.Save();

            MonoSingleton<NewMapManagerComponent>.Instance.gameLogic.Restart();


        }

        [Category("MapCheats")]
        public bool VariantUnlocked { get; set; }

        [Category("IngameCheats")]
        public bool ShowLifebarOnlyLess50Perc
        {
            get => showLifebarOnlyLess50Perc;
            set => showLifebarOnlyLess50Perc = value;
        }

        [Category("ZZZ")]
        public float damageToDo { get; set; }
        
        [Category("ZZZ")]
        public DamageType damageToDoType { get; set; }

        /// <summary>
        /// Hides the HUD canvases and the parallax object, then locks every camera ortho size to
        /// 4.9. The zoom limits then cannot move the view away from the framing used by the
        /// SaveLevelToPNG actions.
        /// </summary>
        [Category("_PrepareLevelToSavePNG")]
        public void PrepareLevelToSavePNG()
        {
            GameObject.Find("CanvasHUDBars").SetActive(false);
            GameObject.Find("ScreenHUD").SetActive(false);
            GameObject.Find("Paralax").SetActive(false);

            CameraBase cameraBase = UnityEngine.Object.FindObjectOfType<CameraBase>();
            cameraBase.inGameMinOrthoSize = 4.9f;
            cameraBase.cinematicOrthoSize = 4.9f;
            cameraBase.inGameZoomOrthoSize = 4.9f;
            cameraBase.inGameMaxOrthoSize = 4.9f;
            cameraBase.GetComponent<Camera>().orthographicSize = 4.9f;
        }

        [Category("_SaveLevelToPNG")]
        public void SaveLevelToPNG()
        {
            // The debug panel is hidden first so it does not appear in the capture.
            SRDebug.Instance.HideDebugPanel();
            ScreenCapture.CaptureScreenshot(MetagameManager.instance.SaveGameManager.GetCurrentHistoryFolder + "/mapMetagame_x1.png");
            Debug.Log("Saved to: " + MetagameManager.instance.SaveGameManager.GetCurrentHistoryFolder + "/mapMetagame_x1.png");
        }

        [Category("_SaveLevelToPNGx2")]
        public void SaveLevelToPNGx2()
        {
            SRDebug.Instance.HideDebugPanel();
            // The second argument is the supersize factor, so the PNG is captured at twice the
            // screen resolution; the x10 variant uses 10.
            ScreenCapture.CaptureScreenshot(MetagameManager.instance.SaveGameManager.GetCurrentHistoryFolder + "/mapMetagame_x2.png", 2);
            Debug.Log("Saved to: " + MetagameManager.instance.SaveGameManager.GetCurrentHistoryFolder + "/mapMetagame_x2.png");
        }

        [Category("_SaveLevelToPNGx10")]
        public void SaveLevelToPNGx10()
        {
            SRDebug.Instance.HideDebugPanel();
            ScreenCapture.CaptureScreenshot(MetagameManager.instance.SaveGameManager.GetCurrentHistoryFolder + "/mapMetagame_x10.png", 10);
            Debug.Log("Saved to: " + MetagameManager.instance.SaveGameManager.GetCurrentHistoryFolder + "/mapMetagame_x10.png");
        }

        [Category("ZZZZ")]
        public string applicationDataPath => Application.dataPath;

        [Category("ZZZZ")]
        public string applicationPersistentDataPath => Application.persistentDataPath;

        /// <summary>
        /// Set once in the constructor from the epoch seconds; the panel can only read it.
        /// </summary>
        [Category("ZZZZ")]
        public string SESSIONGUID { get;  private set; }

        [Category("ZZZZ")]
        public bool WAIT_ON_TRANSITION { get; set; }
        [Category("ZZZZ")]
        public bool DUMP_ON_TRANSITION { get; set; }

        /// <summary>
        /// Updated only by CalcTextureMemory, in MB.
        /// </summary>
        [Category("ZZZZ")]
        public float TotalTexture2dSize { get; private set; }

        [Category("ZZZZ")]
        public void LoadCharacterShowroom()
        {
            AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("characters"), false);
        }

        [Category("ZZZZ")]
        public void LoadSaveGameExplorerMap()
        {
            AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("savegameExplorer"), false);
        }

        [Category("ZZZZ")]
        public float TotalRenderTextureSize { get; private set; }

        /// <summary>
        /// Adds up estimated memory in MB for all loaded Texture2D and RenderTexture objects and
        /// stores the two totals. The totals are announced through change events because their
        /// setters are private. Bytes per pixel use integer division of bits by 8, so 32 bits give
        /// 4 bytes and 2048 × 2048 gives 16 MB. A format reported below 8 bits counts as 0 and logs
        /// a warning.
        /// </summary>
        [Category("ZZZZ")]
        public void CalcTextureMemory()
        {
            Texture2D[] resource = Resources.FindObjectsOfTypeAll<Texture2D>();
            float totalSize = 0.0f;
            for (int i = 0; i < resource.Length; i++)
            {
                Texture2D texture2D = resource[i];
                int area = texture2D.width * texture2D.height;
                int bytesPerPixel = Util.BitsPerPixel(texture2D.format) / 8;
                float memory = (float)(area * bytesPerPixel) / (1024.0f * 1024.0f);  
                Debug.LogFormat(String.Format("Texture: {0} - {1}x{2} - format:{3} - bytesPP:{4} - size:{5}", texture2D.name, texture2D.width, texture2D.height, texture2D.format, bytesPerPixel, memory));
                totalSize += memory;
                if (bytesPerPixel == 0)
                {
                    Debug.LogWarning(string.Format("Texture {0} - {1} has a format without bytes mapping", texture2D.name, texture2D.format));
                }
            }
            TotalTexture2dSize = totalSize;

            RenderTexture[] resource2 = Resources.FindObjectsOfTypeAll<RenderTexture>();
            totalSize = 0.0f;
            for (int i = 0; i < resource2.Length; i++)
            {
                RenderTexture texture2D = resource2[i];
                int area = texture2D.width * texture2D.height;
                int bytesPerPixel = Util.BitsPerPixel(texture2D.format) / 8;
                float memory = (float)(area * bytesPerPixel) / (1024.0f * 1024.0f);  
                Debug.LogFormat(String.Format("RenderTexture: {0} - {1}x{2} - format:{3} - bytesPP:{4} - size:{5}", texture2D.name, texture2D.width, texture2D.height, texture2D.format, bytesPerPixel, memory));
                totalSize += memory;
                if (bytesPerPixel == 0)
                {
                    Debug.LogWarning(string.Format("Texture {0} - {1} has a format without bytes mapping", texture2D.name, texture2D.format));
                }
            }
            TotalRenderTextureSize = totalSize;
            
            Debug.Log(string.Format("Total: {0}", TotalTexture2dSize));
            Debug.Log(string.Format("Total: {0}", TotalRenderTextureSize));
            OnPropertyChanged("TotalTexture2dSize");
            OnPropertyChanged("TotalRenderTextureSize");
        }

        /// <summary>
        /// The audio prefs are loaded in LoadDefaultsFromEditorPrefs, where "off" and "volume 0"
        /// are made to agree; the setters below store values as given, without that check.
        /// </summary>
        private const string SOUNDFX_SETUP_EDITOR_PREF = "ElrizoUserSoundFXSetupEditorPref";
        private bool isSoundFXOn;
        
        private const string SOUNDFX_VOLUME_EDITOR_PREF = "ElrizoUserSoundFXVolumeEditorPref";
        private float soundFXVolume;

        private const string LAST_KNOWN_SOUNDFX_VOLUME_EDITOR_PREF = "ElrizoUserLastKnownSoundFXVolumeEditorPref";
        private float lastKnownSoundFxVolume;
        
        private const string MUSIC_SETUP_EDITOR_PREF = "ElrizoUserMusicSetupEditorPref";
        private bool isMusicOn;
        
        private const string MUSIC_VOLUME_EDITOR_PREF = "ElrizoUserMusicVolumeEditorPref";
        private float musicVolume;

        private const string LAST_KNOWN_MUSIC_VOLUME_EDITOR_PREF = "ElrizoUserLastKnownMusicVolumeEditorPref";
        private float lastKnownMusicVolume;

        [Category("Audio Setup")]
        public bool IsSoundFXOn
        {
            get => isSoundFXOn;
            set
            {
                isSoundFXOn = value;
                // Persisted as 1 or 0, matching how LoadDefaultsFromEditorPrefs reads it back with
                // "> 0".
                UserSettings.Set(SOUNDFX_SETUP_EDITOR_PREF, isSoundFXOn ? 1 : 0);
            }
        }

        [Category("Audio Setup")]
        public float SoundFXVolume
        {
            get => soundFXVolume;
            set
            {
                soundFXVolume = value;
                // Stored as given; the panel does not clamp it.
                UserSettings.Set(SOUNDFX_VOLUME_EDITOR_PREF, soundFXVolume);
            }
        }

        [Category("Audio Setup")]
        public float LastKnownSoundFxVolume
        {
            get => lastKnownSoundFxVolume;
            set
            {
                lastKnownSoundFxVolume = value;
                // Persisted separately from SoundFXVolume, so setting one does not change the
                // other.
                UserSettings.Set(LAST_KNOWN_SOUNDFX_VOLUME_EDITOR_PREF, lastKnownSoundFxVolume);
            }
        }
        
        [Category("Audio Setup")]
        public bool IsMusicOn
        {
            get => isMusicOn;
            set
            {
                isMusicOn = value;
                UserSettings.Set(MUSIC_SETUP_EDITOR_PREF, isMusicOn ? 1 : 0);
            }
        }

        [Category("Audio Setup")]
        public float MusicVolume
        {
            get => musicVolume;
            set
            {
                musicVolume = value;
                UserSettings.Set(MUSIC_VOLUME_EDITOR_PREF, musicVolume);
            }
        }
        
        [Category("Audio Setup")]
        public float LastKnownMusicVolume
        {
            get => lastKnownMusicVolume;
            set
            {
                lastKnownMusicVolume = value;
                UserSettings.Set(LAST_KNOWN_MUSIC_VOLUME_EDITOR_PREF, lastKnownMusicVolume);
            }
        }

        [Category("Testing")]
        public int TargetFPS
        { 
            // The same setting that SetFPS_30_60 and FreeFPS change, so this field shows their
            // effect.
            get => Application.targetFrameRate;
            set => Application.targetFrameRate = value;
        }
    }
}
