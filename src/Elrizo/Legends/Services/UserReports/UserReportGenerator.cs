using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using SRDebugger.Services;
using SRF.Service;
using UnityEngine;
using UnityEngine.Networking;
using TurnActionController = Elrizo.Legends.Model.Game.TurnActionController;
using Unit = Elrizo.Legends.Model.Game.Units.Unit;
using System.IO;
using Elrizo.Legends.Model.Game;

namespace Elrizo.Legends.Services.UserReports
{
    public class UserReportGenerator
    {
        [Serializable]
        public class UserReportInfoItem
        {
            public string key;
            public string value;
        }

        [Serializable]
        public class UserReportInfoCategory
        {
            public List<UserReportInfoItem> items;
            public string id;

            public string GetValue(string valueId)
            {
                // Returns the first item with a matching key, or null when none matches; the items
                // list must not be null.
                var item = items.FirstOrDefault(entry => entry.key == valueId);
                return item?.value;
            }
        }

        [Serializable]
        public class UserReportInfo
        {
            public List<UserReportInfoCategory> categories;
        }

        [Serializable]
        public class UserReportLogItem
        {
            public LogType logType;
            public string message;
            public string stacktrace;
        }

        [Serializable]
        public class UserReportLogs
        {
            public List<UserReportLogItem> logItems;
        }

        [Serializable]
        public class UserReportMainData
        {
            public string os;
            public string deviceModel;
            public string deviceDetail;
            public string version;
            public string gitHash;
        }

        [Serializable]
        public class UserReportGameData
        {
            public string adventure;
            public string combat;
            public string quest;
            public string legend;
            public string companions;
        }

        [Serializable]
        public class UserReportCombatDataTickInfo
        {
            public string stackTrace;
            public string type;
            public string referenceGO;
            public bool infoOnly;
        }

        [Serializable]
        public class UserReportCombatDataUnitInfoStat
        {
            public string statId;
            public float value;
        }

        [Serializable]
        public class UserReportCombatDataUnitInfo
        {
            public int uniqueId;
            
            public string unitDefinition;
            public string codeName;
            public bool isAI;
            public string unitGroup;
            public List<string> states;
            public List<UserReportCombatDataUnitInfoStat> stats;
            public List<string> modifiers;
        }

        [Serializable]
        public class UserReportCombatDataCinematicInfo
        {
            public bool usedSkipCinematic;
            public bool usedSkipInLastCinematic;
            public string lastCinematicName;
            public bool isCinematicRunning;
        }

        [Serializable]
        public class UserReportCombatDataInitiativeInfo
        {
            public string activeUnit;
            public string lastActiveUnit;
            public List<string> initiativeFromActive;
            public List<string> fullInitiative;
        }
        
        [Serializable]
        public class UserReportCombatData
        {
            public List<UserReportCombatDataTickInfo> tickInfos;
            public List<UserReportCombatDataUnitInfo> unitInfosAlive;
            public List<UserReportCombatDataUnitInfo> unitInfosDead;
            public UserReportCombatDataCinematicInfo cinematicInfo;
            public UserReportCombatDataInitiativeInfo initiativeInfo;
        }
        
        [Serializable]
        public class UserReportServicesDataItemCustomData
        {
            public string key;
            public string value; 
        }
        
        [Serializable]
        public class UserReportServicesDataItem
        {
            public string serviceType;
            public string className;
            public bool isReady;
            public bool isPaused;
            public List<UserReportServicesDataItemCustomData> customData;
           
        }
        
        [Serializable]
        public class UserReportServicesData
        {
            public List<UserReportServicesDataItem> services;
        }

        [Serializable]
        public class UserReport
        {
            public UserReportInfo userReportInfo;
            public UserReportLogs logs;
            public SaveGame savegame;
            public UserReportMainData mainData;
            public UserReportGameData gameData;
            public UserReportCombatData combatData;
            public UserReportServicesData serviceData;
            public string reportId;
            public List<string> errors = new List<string>();
        }

        // Maximum Length of the text is 20000
        private const int MAXResultSize = 20000;
        
        private static string CreateReportSummary(UserReport userReport, int maxLogs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (UserReportInfoCategory category in userReport.userReportInfo.categories)
            {
                sb.AppendLine((category.id ?? ""));
                foreach (UserReportInfoItem item in category.items)
                {
                    sb.AppendLine("\t" + item.key + ": " + item.value);
                }

                sb.AppendLine();
            }

            sb.AppendLine();
            sb.AppendLine("LOGS");

            // Keeps only the newest maxLogs entries. With 120 entries and maxLogs 50 it skips 70;
            // with fewer entries than maxLogs the skip is 0 and all are kept.
            userReport.logs.logItems.Skip(Math.Max(0, userReport.logs.logItems.Count() - maxLogs)).ForEach( entry =>
            {
                sb.AppendLine($"{entry.logType} - {entry.message}");
                if (entry.logType == LogType.Error || entry.logType == LogType.Exception)
                {
                    sb.AppendLine(entry.stacktrace ?? "");
                }
            });

            return sb.ToString();
        }

        public class MailTo
        {
            public string to;
            public string subject;
            public string message;
        }

        private static void SendMail(MailTo mailTo)
        {
            string escapeUrl(string url)
            {
                // EscapeURL turns spaces into "+", which mail clients show as plus signs, so they
                // are changed to "%20".
                return WWW.EscapeURL(url).Replace("+", "%20");
            }

            Application.OpenURL(
                $"mailto:{mailTo.to}?subject={escapeUrl(mailTo.subject)}&body={escapeUrl(mailTo.message)}");
        }

        private static IEnumerator CreateUserReport(DataHolder<UserReport> userReportContainer)
        {
            Debug.Log("UserReport: Creating");
            UserReport userReport = new UserReport();
            userReport.reportId = Guid.NewGuid().ToString();

            UserReportInfo userReportInfo = new UserReportInfo();
            userReportInfo.categories = new List<UserReportInfoCategory>();

            var systemInformationService = SRServiceManager.GetService<ISystemInformationService>();
            var report = systemInformationService.CreateReport(false);

            foreach (KeyValuePair<string, Dictionary<string, object>> keyValuePair in report)
            {
                userReportInfo.categories.Add(new UserReportInfoCategory()
                {
                    id = keyValuePair.Key,
                    items = keyValuePair.Value.Select(pair => new UserReportInfoItem()
                    {
                        key = pair.Key,
                        value = pair.Value?.ToString() ?? "MISSING-ERROR"
                    }).ToList()
                });
            }

            userReport.userReportInfo = userReportInfo;

            UserReportLogs userReportLogs = new UserReportLogs();
            var iConsoleService = SRServiceManager.GetService<IConsoleService>();
            userReportLogs.logItems = iConsoleService.AllEntries.Select(entry => new UserReportLogItem()
            {
                logType = entry.LogType,
                message = entry.Message,
                stacktrace = entry.StackTrace
            }).ToList();
            
            
            userReport.logs = userReportLogs;

            userReport.savegame = MetagameManager.instance.SaveGameManager.CreateSaveGame();

            
            // These category and key names must match the keys produced by the system information
            // service; a missing category or key leaves the field null.
            var category_System = userReport.userReportInfo.categories.FirstOrDefault(category => category.id == "System");
            var category_Ios = userReport.userReportInfo.categories.FirstOrDefault(category => category.id == "iOS");
            var category_Build = userReport.userReportInfo.categories.FirstOrDefault(category => category.id == "Build");
            var category_Game = userReport.userReportInfo.categories.FirstOrDefault(category => category.id == "Game");
            
            userReport.mainData = new UserReportMainData()
            {
                os = category_System?.GetValue("Operating System"),
                deviceModel = category_System?.GetValue("Device Model"),
                deviceDetail = category_Ios?.GetValue("Generation"),
                version = category_Build?.GetValue("VERSION"),
                gitHash = category_Build?.GetValue("GIT HASH")
            };

            userReport.gameData = new UserReportGameData()
            {
                adventure = category_Game?.GetValue("Adventure"),
                quest = category_Game?.GetValue("Quest"),
                combat = category_Game?.GetValue("Combat"),
                legend = category_Game?.GetValue("HERO_0"),
                companions = (category_Game?.GetValue("HERO_1") + "|" + category_Game?.GetValue("HERO_2") + "|" + category_Game?.GetValue("HERO_3"))
            };
          
            // Combat data is gathered only while a LevelManager exists. Outside combat, combatData
            // stays null in the report.
            if (MonoSingleton<LevelManager>.IsInstanceValid)
            {
                var turnActionController = Stage.instance.turnActionController;

                // Tick source logging is switched on for two frames so the controller records tick
                // infos before they are read below; the old setting is restored after the combat
                // block, even when that block throws.
                bool oldLogTickSources = turnActionController.logTickSources;
                turnActionController.logTickSources = true;
                
                // Two frames pass so ticks happen with logging on; fewer frames may leave
                // TickInfos without source data.
                yield return null;
                yield return null;
              
                
#pragma warning disable 168

                // Any failure while reading combat state is logged and stored in errors, so a
                // partial report is still produced.
                try
                {
                    UserReportCombatData combatData = new UserReportCombatData();
                    userReport.combatData = combatData;
                    
                    var sb = new StringBuilder();
             
                    var cinemaInfo = new UserReportCombatDataCinematicInfo();
                    combatData.cinematicInfo = cinemaInfo;
                    cinemaInfo.isCinematicRunning = MonoSingleton<CinematicManagerComponent>.Instance.isCinematicRunning;
                    cinemaInfo.usedSkipCinematic = MonoSingleton<CinematicManagerComponent>.Instance.userUsedSkip;
                    cinemaInfo.usedSkipInLastCinematic = MonoSingleton<CinematicManagerComponent>.Instance.userUsedSkipLast;
                    cinemaInfo.lastCinematicName = MonoSingleton<CinematicManagerComponent>.Instance.lastCinematicName ?? "UNKNOWN";
                    
                    
                    combatData.tickInfos = turnActionController.TickInfos.Select( (info) => new UserReportCombatDataTickInfo()
                    {
                        stackTrace = info.stackTrace,
                        type = info.type.ToString(),
                        referenceGO = info.referenceGameobject != null ?  info.referenceGameobject.name : "NONE",
                        infoOnly = info.infoOnly
                    }).ToList();
                    
                    
                    var unitinfos = Stage.instance.units.Select( (unit) =>
                    {
                        
                        var definition = unit.unitDefinition;
                        var defaultStates = definition.states.Where(pair => pair.Value > 0).Select(pair => pair.Key).ToList();
                        var defaultStats = definition.stats;
                        return new UserReportCombatDataUnitInfo()
                        {
                            uniqueId = unit.unitId,
                            
                            unitDefinition = unit.unitDefinition.id,
                            codeName = unit.CodeName,
                            isAI = unit.isAI,
                            unitGroup = unit.unitGroup.ToString(),
                            states = unit.states.states.Where(pair => pair.Value > 0).Select(pair => pair.Key).Where(s => !defaultStates.Contains(s)).ToList(),
                            
                            stats = unit.stats.stats.Where( pair => !pair.Value.IsExpression).Select((pair) => new UserReportCombatDataUnitInfoStat()
                            {
                                statId = pair.Key,
                                value = pair.Value.GetValue()
                            }).Where(stat =>
                            {
                                // A stat is reported only when it differs from the unit
                                // definition's value. A stat with no default is compared against
                                // -9999111, so it is kept unless its value is that number.
                                return !Mathf.Approximately(stat.value, defaultStats.GetValueOrDefault(stat.statId, -9999111f));
                            }).ToList(),
                            
                            modifiers = unit.modifiers.Select((instance => instance.Modifier.modifierId)).ToList()

                        };

                    }).ToList();
                    
                    // Alive and dead are split on the "DEAD" state in the filtered list. A unit
                    // whose definition already sets "DEAD" has it filtered out and lands with the
                    // alive units.
                    combatData.unitInfosAlive = unitinfos.Where(info => !info.states.Contains("DEAD")).ToList();
                    combatData.unitInfosDead = unitinfos.Where(info => info.states.Contains("DEAD")).ToList();

                    var initiative = Stage.instance.initiative;
                    
                    
                    Func<Unit, string> formIdentifier = (Unit i) => i.UnitIdentifier;
                    
                    var infoInitiative = new UserReportCombatDataInitiativeInfo()
                    {
                        activeUnit = initiative.ActiveUnit?.UnitIdentifier,
                        lastActiveUnit = initiative.PrevActiveUnit?.UnitIdentifier,
                        initiativeFromActive =initiative.UnitsWithVisibleInitiativeFromActive().Select(formIdentifier).ToList(),
                        fullInitiative = initiative.units.Where(unit => !initiative.SkippableUnit(unit)).Select(formIdentifier).ToList()
                    };
                    
                    combatData.initiativeInfo = infoInitiative;
                   
                    
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    userReport.errors.Add("ERROR COMBAT\n" + ex.Message + "\n" + ex.StackTrace);
                }

                
                turnActionController.logTickSources = oldLogTickSources;

            }
            
#pragma warning restore 168

#pragma warning disable 168
            // A failure in one service stops the loop, but the services gathered before it stay in
            // the report.
            try
            {
                
                
                var serviceData = new UserReportServicesData();
                userReport.serviceData = serviceData;
                
                
                var gos = Enum.GetValues(typeof(ServiceType)).Cast<ServiceType>();
                serviceData.services = new List<UserReportServicesDataItem>();
                foreach (ServiceType service in gos)
                {

                    // Service types with no registered service are skipped, so the list holds only
                    // services that exist on this platform.
                    IService go = PlatformManager.Instance.GetService(service);
                    if (go == null)
                    {
                        continue;
                    }

                    var classname = go.GetType().FullName;
                    
                    
                    serviceData.services.Add(new UserReportServicesDataItem()
                    {
                        serviceType = service.ToString(),
                        className = classname,
                        isReady = go.IsReady(),
                        isPaused = go.IsPaused(),
                        customData = go.GetReportData()?.Select((pair) => new UserReportServicesDataItemCustomData()
                        {
                            key = pair.Key,
                            value = pair.Value
                        }).ToList()
                    });
                }
                
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                userReport.errors.Add("ERROR SERVICES\n" + ex.Message + "\n" + ex.StackTrace);
            }
            
#pragma warning restore 168

            // The report is handed out only after every section is filled; callers read data after
            // this coroutine has finished.
            userReportContainer.data = userReport;
            Debug.Log("UserReport:  Finished Creation");

            yield return null;
        }
        
        
        /// <summary>
        /// The report is serialized to JSON and then compressed; the log line shows the encoded
        /// length.
        /// </summary>
        public static string CompressAndEncodeReport(UserReport report, bool pretty = true)
        {
            var data = StringCompression.Compress(JsonUtility.ToJson(report, pretty));
            Debug.Log($"Compressed: {data.Length}");
            return data;
        }
        
        public static string CompressAndEncodeReport(UserReport report, int maxResultSize, bool pretty = true)
        {
            // Trimming replaces report.logs.logItems on the caller's report object, so after this
            // call the report holds only the log lines that fit.
            var logItems = report.logs.logItems;
            // Always encodes with the default pretty setting; the pretty argument of this overload
            // is not passed on.
            var data = CompressAndEncodeReport(report);
            Debug.Log($"FORM: Trying report with size {data.Length} - logLines: {logItems.Count}"); 
            // Stops once the encoded text fits or no log lines are left; if the rest of the report
            // alone is over the limit, the oversized result is returned anyway.
            while (data.Length > maxResultSize && report.logs.logItems.Count > 0)
            {
                // Drops the oldest tenth of the remaining log lines per pass, at least one, so the
                // loop always shrinks the list and ends. With 250 lines it drops 25, then 22 of
                // the 225 left; with 9 or fewer lines it drops one at a time.
                report.logs.logItems = report.logs.logItems.Skip(Math.Max(1, (int) (report.logs.logItems.Count() * 0.1))).ToList();
                data = CompressAndEncodeReport(report);
                
                Debug.Log($"FORM: Trying report with size {data.Length} - logLines: {report.logs.logItems.Count}"); 
            }

            return data;
        }

        public static void NativeShareReport()
        {
            var mon = DebugPanelController.GetDebugPanel();
            mon.StartCoroutine(UserReportNativeShareCoroutine(mon));
            
        }

        internal static IEnumerator UserReportNativeShareCoroutine(MonoBehaviour owner)
        {
            DataHolder<UserReport> userReportContainer = new DataHolder<UserReport>();
            yield return owner.StartCoroutine(CreateUserReport(userReportContainer));
           
            var report = userReportContainer.data;

            // Logs and savegame are taken out before serializing so report.json holds neither;
            // each is written to its own file below.
            var logs = report.logs;
            report.logs = null;
            var savegameExport = report.savegame;
            report.savegame = null;

            string reportString = JsonUtility.ToJson(report, true);

            var reportsTempFolder = Path.Combine(Application.temporaryCachePath, "Reports");
            // Folder names use seconds since the epoch, so two reports made in the same second
            // share a folder.
            var reportsFolder = Path.Combine(reportsTempFolder, $"Report-{Util.UnixEpochNowSeconds()}");
            string reportsZipFilePath = reportsFolder + ".zip";
            
            Directory.CreateDirectory(reportsFolder);
            
            
            
            File.WriteAllText(Path.Combine(reportsFolder,"report.json"), reportString);
            Debug.Log("UserReport: Created report in " + reportsFolder);

            string logsString = JsonUtility.ToJson(logs, true);
            File.WriteAllText(Path.Combine(reportsFolder,"logs.json"), logsString);

            string savegameString = JsonUtility.ToJson(savegameExport, true);
            File.WriteAllText(Path.Combine(reportsFolder,"savegame.json"), savegameString);

            // Slots 1 to 3 are checked for a local save and a cloud copy; each file is written
            // only when present.
            for (int i = 1; i <= 3; i++)
            {
                if (Storage.HasSlot(i))
                {
                    var contentSlot = Storage.LoadSlot(i);
                    File.WriteAllText(Path.Combine(reportsFolder,$"SaveSlot{i}.json"), contentSlot);
                }
                var contentCloud = Storage.LoadSlotRaw(i, "cloud");
                if(!string.IsNullOrEmpty(contentCloud))
                {                   
                    File.WriteAllText(Path.Combine(reportsFolder, $"SaveSlot{i}_cloud.json"), contentCloud);
                }
            }
            
            //Screenshot
            const string screenshotName = "screenshot.png";
            var screenshotPath = Path.Combine(reportsFolder, screenshotName);
            
            
            // The screenshot is taken after the save files are written and must finish before its
            // bytes are read.
            yield return owner.StartCoroutine(BugReportScreenshotUtil.ScreenshotCaptureCo());
            File.WriteAllBytes(screenshotPath, BugReportScreenshotUtil.ScreenshotData);

            //Compress all the files into one zip file to share
            System.IO.Compression.ZipFile.CreateFromDirectory(reportsFolder, reportsZipFilePath, System.IO.Compression.CompressionLevel.Fastest, false);

            
            var shareDone = new DataHolder<bool>();
            shareDone.data = false;
            var share = new NativeShare();
            share.AddFile(reportsZipFilePath, null);
            // The callback only flags completion; the wait below holds the coroutine until sharing
            // ends.
            share.SetCallback((result, target) =>
            {
                shareDone.data = true;
                
                Debug.Log($"UserReport: NativeShare: {result} - {target}");
            });
            
            share.Share();

            // If the share callback is never called, this coroutine waits forever.
            yield return new WaitUntil(() => shareDone.data);

        }

        public static void PostForm(Action<string> statusToken)
        {
            var mon = DebugPanelController.GetDebugPanel();
            mon.StartCoroutine(PostFormCoroutine(statusToken));
        }

        private static IEnumerator PostFormCoroutine(Action<string> statusToken)
        {
            statusToken?.Invoke("CREATING REPORT");
            // One frame passes so the status text can show before the report is built.
            yield return null;

            
            var mon = DebugPanelController.GetDebugPanel();
            DataHolder<UserReport> userReportContainer = new DataHolder<UserReport>();
            yield return mon.StartCoroutine(CreateUserReport(userReportContainer));
            var report = userReportContainer.data;
            
           
             
             // Only the size-limited, compressed report goes into the extra form; the main form
             // takes short plain fields.
             var logString = CompressAndEncodeReport(report, MAXResultSize);
            
             var userReport = BuildFlavors.config.userReporting;
            
             var wForm = new WWWForm();
            
             // Every field falls back to "UNKNOWN" so no null reaches AddField.
             wForm.AddField(userReport.keyReportId, report.reportId ?? "UNKNOWN");
             wForm.AddField(userReport.keyOS, report.mainData.os ?? "UNKNOWN");
             wForm.AddField(userReport.keyDeviceModel, report.mainData.deviceModel ?? "UNKNOWN");
             wForm.AddField(userReport.keyDeviceDetail, report.mainData.deviceDetail ?? "UNKNOWN");
             wForm.AddField(userReport.keyVersion, report.mainData.version ?? "UNKNOWN");
             wForm.AddField(userReport.keyBuildHash, report.mainData.gitHash ?? "UNKNOWN");
             wForm.AddField(userReport.keyAdventure, report.gameData.adventure ?? "UNKNOWN");
             wForm.AddField(userReport.keyQuest, report.gameData.quest ?? "UNKNOWN");
             wForm.AddField(userReport.keyCombat, report.gameData.combat ?? "UNKNOWN");
             wForm.AddField(userReport.keyLegend, report.gameData.legend ?? "UNKNOWN");
             wForm.AddField(userReport.keyCompanions, report.gameData.companions ?? "UNKNOWN");
            
             UnityWebRequest w = UnityWebRequest.Post(userReport.url, wForm);

             var wFormExtra = new WWWForm();
             wFormExtra.AddField(userReport.keyReportIdExtra, report.reportId ?? "UNKNOWN");
             wFormExtra.AddField(userReport.keyExtraData, logString ?? "UNKNOWN");
             

             UnityWebRequest wExtra = UnityWebRequest.Post(userReport.urlExtra, wFormExtra);
             
             
             // The request coroutine is started without waiting, so this coroutine ends before the
             // upload does.
             mon.StartCoroutine(SendFormRequestCoroutine(wExtra, w, statusToken));
        }

        private static IEnumerator SendFormRequestCoroutine(UnityWebRequest wExtra, UnityWebRequest w,
            Action<string> statusToken)
        {
          
            // The extra data goes first; the main form is sent only if it succeeds, and both are
            // tied together by the report id.
            yield return wExtra.SendWebRequest();
            if(wExtra.isNetworkError || wExtra.isHttpError) {
                Debug.LogError("FORM ERROR EXTRA: " + wExtra.error);
                statusToken?.Invoke("ERROR EXTRA");
            }
            else
            {
                Debug.Log("FORM SUCCESS EXTRA");
                
                yield return w.SendWebRequest();
                if(w.isNetworkError || w.isHttpError) {
                    Debug.LogError("FORM ERROR: " + w.error);
                    statusToken?.Invoke("ERROR MAIN");
                }
                else
                {
                    Debug.Log("FORM POSTED");
                    statusToken?.Invoke("SUCCESS");
                    string result = w.downloadHandler.text;
                
                    // Looks in the response for a quoted https link containing "viewform" and
                    // "edit2"; if found, it is opened so the user can edit the submission.
                    var regex = new System.Text.RegularExpressions.Regex("\"(https[^\"]*viewform[^\"]*edit2[^\"]*)\"");
                    var match = regex.Match(result);
                    if (match.Success)
                    {
                        string editUrl = match.Groups[1].Value;
                        // The link is HTML-escaped in the response, so "&amp;" is changed back to
                        // "&" before opening it.
                        editUrl = editUrl.Replace("&amp;", "&");
                        Debug.Log("FORM EDitUrl = " + editUrl);
                        Application.OpenURL(editUrl);
                    }
                }
            }
        }
    }
}
