/*
 * Builds a snapshot of a finished quick-play arena fight and posts it as a web form. It draws on
 * the metagame singletons, version data and the arena's score. SendPlayReport is the entry point:
 * it checks that an arena is being played and that the build flavor enables form reports, then
 * calls GeneratePlayReport and maps each report field to a form entry. webRequest sends the POST
 * as a coroutine on the debug panel, because this class is not a MonoBehaviour. Failures are only
 * logged.
 */
using Elrizo.Legends.Builds;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Model.Metagame.Cheats;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Hud.VictoryWindow;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;


namespace Elrizo.Legends.Services.UserReports
{
    public class QPAUserReport
    {

        /// <summary>
        /// Plain serializable holder for one report; every string field except ScoreDetail is
        /// replaced with UNKNOWN when null at send time.
        /// </summary>
        [Serializable]
        public class QPAPlayReport
        {
            public string UserId;
            public string Platform;
            public string Flavor;
            public string Version;
            public string BuildNumber;
            public string Difficulty;
            public string Combat;
            public string Heroes;
            public string Diversifiers;
            public string Result;
            public int Turns;
            public int Duration;
            public string UserNick;
            public int ScoreSubtotal;
            public int ScoreTotal;
            public string ScoreDetail;
        }

        public const string QPAPlayReportURL = "https://docs.google.com/forms/d/e/FORM_ID_PLACEHOLDER/formResponse";
    
        /// <summary>
        /// Reads every value at call time, so it must run while the fight's arena and encounter
        /// state are still loaded. Duration is seconds since the last scene load, rounded to an
        /// int.
        /// </summary>
        public static QPAPlayReport GeneratePlayReport(FightResult fightResult)
        {
            QPAPlayReport report = new QPAPlayReport();
            IArenaManager arenaManager = MetagameManager.instance.ArenaManager;
            var versionInformation = VersionInformation.Load();

            report.Platform = Application.platform.ToString();
            report.UserId = MetagameManager.instance.SaveGameManager.SessionGuid;
            report.Flavor = BuildFlavors.config.id;
            report.Version = versionInformation.Version;
            report.BuildNumber = versionInformation.BuildNumber;
            report.Difficulty = MetagameManager.instance.Player.AdventureManager.SelectedAdventureDifficulty.ToString();
            report.Combat = arenaManager.Combat;
            report.Heroes = arenaManager.GetParty().Select(info => info.archetype).ToStringArray("|");
            report.Diversifiers = arenaManager.ActiveDiversifiers.ToStringArray("|");
            report.Result = fightResult.ToString();
            // -99 is passed as the default value for the turnNumber lookup.
            report.Turns = MetagameManager.instance.EncounterManager.EncounterLogic.encounterContext.GetInt("turnNumber", -99);
            report.Duration = Mathf.RoundToInt(Time.timeSinceLevelLoad);

            report.UserNick = UserSettings.Get("DEBUG_USER_NAME", "");

            var scores = arenaManager.CalculateScore();
            report.ScoreSubtotal = scores.total;
            report.ScoreTotal = scores.totalWithTurns;
            // Each score item becomes id:counter:XP with the XP rounded; for example id kills,
            // counter 3 and summaryXP 12.6 give kills:3:13.
            report.ScoreDetail = scores.items.Select(data => $"{data.id}:{data.counterValue}:{Mathf.RoundToInt(data.summaryXP)}").ToStringArray("|");

            return report;
        }

        /// <summary>
        /// Does nothing outside an arena or when the flavor's quickPlayArena.sendFormReport is off.
        /// Any exception while building or queuing the request is logged and not rethrown, so the
        /// caller keeps running.
        /// </summary>
        public static void SendPlayReport(FightResult fightResult)
        {
            try
            {
                if (MetagameManager.instance.Player.AdventureManager.IsPlayingArena && BuildFlavors.config.quickPlayArena.sendFormReport)
                {
                    var report = GeneratePlayReport(fightResult);

                    WWWForm form = new WWWForm();
                    // Entry ids are the target form's field ids, and the trailing comments name
                    // the report field each one carries; ?? keeps null strings out of AddField.
                    form.AddField("entry.417827834", report.UserId ?? "UNKNOWN"); //session
                    form.AddField("entry.1508524043", report.Platform ?? "UNKNOWN"); //platform
                    form.AddField("entry.1930752423", report.UserNick ?? "UNKNOWN"); //nick
                    form.AddField("entry.912719764", report.Flavor ?? "UNKNOWN"); //flavor
                    form.AddField("entry.903451292", report.Version ?? "UNKNOWN"); //version
                    form.AddField("entry.550173176", report.BuildNumber ?? "UNKNOWN"); //build number
                    form.AddField("entry.478515081", report.Difficulty ?? "UNKNOWN"); //difficulty
                    form.AddField("entry.1594295569", report.Combat ?? "UNKNOWN"); //combat
                    form.AddField("entry.691603244", report.Heroes ?? "UNKNOWN"); //party
                    form.AddField("entry.429475279", report.Diversifiers ?? "UNKNOWN"); //diversifiers
                    form.AddField("entry.847591324", report.Result ?? "UNKNOWN"); //result
                    form.AddField("entry.637971397", report.Turns); //num turns
                    form.AddField("entry.1782430622", report.Duration); //duration
                    form.AddField("entry.1566302883", report.ScoreSubtotal);
                    form.AddField("entry.1793716628", report.ScoreTotal);
                    form.AddField("entry.1048992141", report.ScoreDetail);

                    var request = UnityWebRequest.Post(QPAPlayReportURL, form);

                    // The request is only sent as the coroutine runs, so it depends on the debug
                    // panel's object staying active until the send completes.
                    DebugPanelController.GetDebugPanel().StartCoroutine(webRequest(request));
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }
        }

        /// <summary>
        /// Waits for the send to finish, then logs either the error text or a success line; the
        /// caller gets no result back.
        /// </summary>
        internal static IEnumerator webRequest(UnityWebRequest request)
        {
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogError("FORM ERROR: " + request.error);
            }
            else
            {
                Debug.Log("Form Sent Correctly");
            }
        }
    }
}
