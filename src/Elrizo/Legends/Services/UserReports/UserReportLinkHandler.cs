/*
 * Handles incoming links by matching the URL path against three prefixes and dispatching to
 * share-report, unlock or debug handling. Share-report and unlock work runs in coroutines that
 * wait a few frames before acting. An unlock link carries an encoded JSON payload in its path;
 * after decoding, heroes and adventures are unlocked only if the payload's guid matches the stored
 * session guid and a full metagame session is present. The game is then saved and the scene
 * changes to the atlas game. Debug links switch on logging flags in the debug options container.
 */
using System;
using System.Collections;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Metagame.Screens.Logic;
using Elrizo.Legends.View.Screens.Transition;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elrizo.Legends.Services.UserReports
{
    /// <summary>
    /// Lives on a scene object because the coroutines need a MonoBehaviour to run.
    /// </summary>
    public class UserReportLinkHandler : MonoBehaviour
    {
        /// <summary>
        /// Path prefixes compared against the URL's absolute path; the unlock and debug ones end in
        /// a slash so the rest of the path is the payload.
        /// </summary>
        public const string SHARE_REPORT_PATH = "/shareReport";
        public const string UNLOCK_PATH = "/unlock/";
        public const string DEBUG_PATH = "/debug/";
        
        void ProcessUrl(string url)
        {
            Debug.Log("Process URL: " + url);
            // Constructing the Uri throws UriFormatException for a relative or malformed URL, so
            // this must receive a full absolute link.
            Uri uri = new Uri(url, UriKind.Absolute);
            
            // Ignore query params and take just the path.
            string path = uri.AbsolutePath;
            Debug.Log("Process URL-AbsolutePath: " + path);
            // Matching is by prefix and in this order, so a path such as /shareReportExtra also
            // triggers the share report; paths matching none of the prefixes are ignored.
            if (path.StartsWith(SHARE_REPORT_PATH))
            {
                ProcessShareReportUrl(uri);
                return;
            }

            if (path.StartsWith(UNLOCK_PATH))
            {
                ProcessUnlockUrl(uri);
                return;
            }

            if (path.StartsWith(DEBUG_PATH))
            {
                ProcessDebugUrl(uri);
                return;
            }
            return;
        }

        void ProcessShareReportUrl(Uri uri)
        {
            StartCoroutine(ShareReportCoroutine());
        }

        /// <summary>
        /// Strips the unlock prefix and decodes what remains; for the path /unlock/abc the encoded
        /// part is abc.
        /// </summary>
        public static string GetUnlockConfig(Uri uri)
        {
            string encoded = uri.AbsolutePath.Substring(UNLOCK_PATH.Length);
            Debug.Log("Process URL Unlock: Config \"" + encoded + "\"");
            // The steps run innermost first: Offuscate, then conversion from URL-safe text to
            // Base64, then decompression.
            string json = StringCompression.Decompress(
                StringCompression.FromUrlSafeToBase64(
                    StringCompression.Offuscate(encoded)
                )
            );
            return json;
        }

        /// <summary>
        /// The decoded JSON is parsed into the unlock parameters and acted on in a coroutine rather
        /// than at once.
        /// </summary>
        void ProcessUnlockUrl(Uri uri)
        {
            UserReportLinkHandlerUnlockParams decoded_config = JsonUtility.FromJson<UserReportLinkHandlerUnlockParams>(GetUnlockConfig(uri));
            StartCoroutine(UnlockCoroutine(decoded_config));
        }

        /// <summary>
        /// Waits three frames before sharing the report.
        /// </summary>
        private IEnumerator ShareReportCoroutine()
        {
            yield return null;
            yield return null;
            yield return null;
            UserReportGenerator.NativeShareReport();
        }

        /// <summary>
        /// Does nothing unless a FullMetagameSessionData object exists in the loaded scenes; the
        /// two frame waits come first, before that check.
        /// </summary>
        internal static IEnumerator UnlockCoroutine(UserReportLinkHandlerUnlockParams config)
        {
            yield return null;
            yield return null;

            if (FindObjectOfType<FullMetagameSessionData>())
            {
                String sguid = UserSettings.Get("sessionGuid", "");
                // Rejects the link when the stored session guid or the link guid is blank or when
                // they differ, so a link only works in the session whose guid it carries.
                if (String.IsNullOrWhiteSpace(sguid) || String.IsNullOrEmpty(config.guid) || sguid != config.guid)
                {
                    Debug.Log("Computer says NO!");
                    yield break;
                }
                
                // Adventure ids not found in the config are skipped; known ones are unlocked by
                // marking their unlock achievement complete.
                foreach (string adventure in config.adventures)
                {
                    AdventureDefinition adventureDefinition =
                        MetagameManager.instance.Player.AdventureManager.AdventuresConfig.adventuresById
                            .GetValueOrDefault(adventure);
                    if (adventureDefinition != null)
                    {
                        MetagameManager.instance.Player.AchievementManager.MarkComplete(adventureDefinition.unlockAchievement);
                    }
                }

                // Unknown hero ids are skipped.
                foreach (var heroParam in config.heroes)
                {
                    if (MetagameManager.instance.Player.HeroRosterManager.HeroRosterConfig.all
                            .GetValueOrDefault(heroParam.id) != null)
                    {
                        MetagameManager.instance.Player.HeroRosterManager.Unlock(heroParam.id);
                        // The hero is unlocked before being levelled to the requested rank.
                        MetagameManager.instance.Player.HeroRosterManager.LevelToRank(heroParam.id, heroParam.rank);
                    }
                }

                // Saving happens before the scene transition so the unlocks persist into the
                // reloaded atlas scene.
                MetagameManager.instance.SaveGameManager.Save();
                
                TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("atlasGame"));
                yield break;
            }
        }

        /// <summary>
        /// Serializable so JsonUtility can fill it and its nested hero class from the decoded link
        /// payload.
        /// </summary>
        [Serializable]
        public class UserReportLinkHandlerUnlockParams
        {
            [Serializable]
            public class UserReportLinkHandlerUnlockParamsHero
            {
                public string id;
                public int rank;
            }

            public System.Collections.Generic.List<UserReportLinkHandlerUnlockParamsHero> heroes;
            public System.Collections.Generic.List<string> adventures;
            public string guid;
        }

        /// <summary>
        /// Unlike the other handlers this uses an exact match on the remainder, so /debug/logAI
        /// matches but /debug/logAI/ does not; unknown names are ignored. The flags are only
        /// switched on here, never off.
        /// </summary>
        private void ProcessDebugUrl(Uri uri)
        {
            // Capture the rest of the url, removing the "/debug/" part.
            string path = uri.AbsolutePath.Substring(UserReportLinkHandler.DEBUG_PATH.Length);

            switch (path)
            {
                case "logAbility":
                    SROptions.Current.DefaultContainer.LogBreadcrumbsL = true;
                    Debug.Log("DeepLink: Enabling ability breadcrumbs");
                    break;
                case "logAI":
                    SROptions.Current.DefaultContainer.LogAIThinking = true;
                    Debug.Log("Enabling AI Thinking Log");
                    break;
                case "fullCombatLog":
                    SROptions.Current.DefaultContainer.LogBreadcrumbsL = true;
                    SROptions.Current.DefaultContainer.LogAIThinking = true;
                    Debug.Log("Enabling Full Combat Log");
                    break;
            }
        }
    }
}
