/*
 * Shows one save slot: Awake looks up its child objects by path, SetEmpty and SetUsed switch
 * between the empty and used looks and rebuild the slot button's up navigation, and UpdateContent
 * fills the used look from local save metadata. UpdateContent writes the adventure title,
 * achievement count, date, background map and party portraits. When remote metadata is passed, it
 * compares both copies to decide on the warning badge. The objects cached in Awake are used by all
 * three methods.
 */
using System;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends
{
    public class UISlot : MonoBehaviour
    {
        /// <summary>
        /// Appears in the sync log message of UpdateContent.
        /// </summary>
        public int slotIdx;
        
        public GameObject oUsed;
        public GameObject oEmpty;
        public GameObject oBadge;
        public GameObject oDelete;
        public Image oBg;

        /// <summary>
        /// Overwrites any inspector assignment of these fields; each path must exist under this
        /// object, because Find returns null for a missing path and the following .gameObject
        /// access then throws.
        /// </summary>
        void Awake()
        {
            var go = this.gameObject;
            oUsed   = go.transform.Find("SlotButton/UsedSlot").gameObject;
            oEmpty  = go.transform.Find("SlotButton/EmptySlot").gameObject;
            oBadge  = go.transform.Find("SlotButton/WarningBadge").gameObject;
            oDelete = go.transform.Find("DeleteSlotButton").gameObject;
            oBg     = go.transform.Find("SlotButton/Background").GetComponent<Image>();
        }

        /// <summary>
        /// Navigation is a struct, so it is rebuilt and assigned back; left, right and down are
        /// kept and only up changes, and without navUp the button's navigation is left as it was.
        /// </summary>
        public void SetEmpty(Selectable navUp=null)
        {
            oEmpty.SetActive(true);
            oUsed.SetActive(false);
            oDelete.SetActive(false);
            oBadge.SetActive(false);

            oBg.sprite = null;

            if (navUp != null)
            {
                var btn = gameObject.transform.Find("SlotButton").gameObject.GetComponent<Button>();
                var nav = new Navigation();
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnLeft  = btn.navigation.selectOnLeft;
                nav.selectOnRight = btn.navigation.selectOnRight;
                nav.selectOnDown  = btn.navigation.selectOnDown;
                nav.selectOnUp    = navUp;
                btn.navigation = nav;
            }
        }

        /// <summary>
        /// Same rebuild as SetEmpty, but up always leads to the delete button, which this call has
        /// just made active.
        /// </summary>
        public void SetUsed()
        {
            oEmpty.SetActive(false);
            oUsed.SetActive(true);
            oDelete.SetActive(true);
            oBadge.SetActive(false);

            oBg.sprite = null;

            var btn = gameObject.transform.Find("SlotButton").gameObject.GetComponent<Button>();
            var nav = new Navigation();
            nav.mode = Navigation.Mode.Explicit;
            nav.selectOnLeft  = btn.navigation.selectOnLeft;
            nav.selectOnRight = btn.navigation.selectOnRight;
            nav.selectOnDown  = btn.navigation.selectOnDown;
            nav.selectOnUp    = oDelete.GetComponent<Button>();
            btn.navigation = nav;
        }
        
        public void UpdateContent(SaveGameMetadata loc, SaveGameMetadata rem = null)
        {
            // Local helpers: LLOC localizes a key, epoch2datestr turns a Unix epoch value into a
            // localized date, and setLabelText writes text without refreshing the style.
            Func<string, string> LLOC = (k) => {
                return Localization.LocalizationManager.instance.LocalizeString(k);
            };
            Func<long, string> epoch2datestr = (epoch) => {
                return Localization.LocalizationManager.instance.LocalizeDateTime(Util.UnixEpochToDateTime(epoch));
            };
            Action<TextMeshProUGUI, string> setLabelText = (label, text) => {
                LocalizationComponent.SetFinalText(label, text, refreshStyle: false);
            };
            // A valid save shows the localized key "ADVENTURE_BRIEF_" + runAdventure + "_TITLE",
            // or nothing when no run adventure is set; FORCE_UPDATE shows the incompatible-slot
            // title, and every other status shows nothing.
            Func<SaveGameMetadata, string> getAdventureName = (d) => {
                switch (d.status)
                {
                    case SaveGameStatus.VALID:
                        // Show map name
                        return (d.runAdventure != null) ? LLOC("ADVENTURE_BRIEF_" + d.runAdventure + "_TITLE") : "";

                    case SaveGameStatus.FORCE_UPDATE:
                        return LLOC("INCOMPATIBLE_SLOT_TITLE");

                    default:
                        return "";
                }
            };


            // With null metadata nothing is changed, so the slot keeps whatever it showed before.
            if (loc == null)
            {
                Debug.Log("UISlot: SaveGameMetadata is null");
                return;
            }

            var go = this.gameObject;
            var infoText = go.transform.Find("SlotButton/UsedSlot/ProgressInfo"    ).gameObject.GetComponent<TextMeshProUGUI>();
            var timestamp = go.transform.Find("SlotButton/UsedSlot/Timestamp"       ).gameObject.GetComponent<TextMeshProUGUI>();
            var achiev   = go.transform.Find("SlotButton/UsedSlot/Achievements/Achievements").gameObject.GetComponent<TextMeshProUGUI>();
            var panelHero = go.transform.Find("SlotButton/UsedSlot/MiniPortraits"    ).gameObject;
            
            setLabelText(infoText, getAdventureName(loc));
            setLabelText(achiev, loc.achievementsDone + "/" + loc.achievementsTotal);
            // A displayTimestamp of -1 means none is set, and the save's timestamp is used
            // instead.
            setLabelText(timestamp, epoch2datestr((loc.displayTimestamp != -1) ? loc.displayTimestamp : loc.timestamp));

            // Only valid saves with an adventure change the background; otherwise the current
            // sprite stays. The adventure's own map is used once a run exists, or for the tutorial
            // when no run adventure is set, and the atlas otherwise: Adventure "tutorial" with a
            // run adventure but HasRun false gives the atlas.
            if (loc.status == SaveGameStatus.VALID)
            {
                if (loc.Adventure != null)
                {
                    oBg.sprite = DataHelper.LoadMapSlot(
                        ((loc.HasRun || (loc.runAdventure == null && loc.Adventure == "tutorial"))
                            ? loc.Adventure
                            : "atlas")
                    );
                }
            }

            // Portraits come from heroParty for a valid save with a non-empty party, otherwise
            // from the parsed save's roster party, and the panel hides when neither has members.
            if (loc.status != SaveGameStatus.VALID || loc.heroParty == null || loc.heroParty.Count == 0)
            {
                if (loc.parsedSaveGame != null && loc.parsedSaveGame.heroRosterData != null && loc.parsedSaveGame.heroRosterData.party != null &&
                    loc.parsedSaveGame.heroRosterData.party.Count > 0)
                {
                    panelHero.SetActive(true);
                    // One child per portrait: with 4 children and a party of 2, children 0 and 1
                    // get sprites and 2 and 3 are hidden; members past the child count are not
                    // shown.
                    for (int i = 0; i < panelHero.transform.childCount; i++)
                    {
                        var go2 = panelHero.transform.GetChild(i).gameObject;
                        if (i < loc.parsedSaveGame.heroRosterData.party.Count)
                        {
                            go2.GetComponent<Image>().sprite = DataHelper.LoadMiniPortrait(loc.parsedSaveGame.heroRosterData.party[i]);
                            go2.SetActive(true);
                        }
                        else
                        {
                            go2.SetActive(false);
                        }
                    }
                }
                else
                {
                    panelHero.SetActive(false);
                }
            }
            else
            {
                panelHero.SetActive(true);
                for (int i = 0; i < panelHero.transform.childCount; i++)
                {
                    var go2 = panelHero.transform.GetChild(i).gameObject;
                    if (i < loc.heroParty.Count)
                    {
                        go2.GetComponent<Image>().sprite = DataHelper.LoadMiniPortrait(loc.heroParty[i]);
                        go2.SetActive(true);
                    }
                    else
                    {
                        go2.SetActive(false);
                    }
                }
            }

            // The flag only goes from false to true, so a save that is not valid keeps its badge
            // whatever the sync status.
            bool showBadge = false;

            // Show badge for savefiles which are OUTDATED or INCOMPATIBLE
            if (loc.status != SaveGameStatus.VALID)
                showBadge = true;

            // Show badge for savefiles which have issues
            if (rem != null)
            {
                // Only DELETED, RECONCILE and MERGE_RECONCILE raise the badge; the other sync
                // statuses leave it as it was set above.
                var status = SaveGameMetadata.GetSyncStatus(loc, rem);
                switch (status)
                {
                    case SaveGameSyncStatus.UNKNOWN:
                        break;
                    case SaveGameSyncStatus.EQUAL:
                        break;
                        
                    case SaveGameSyncStatus.DELETED:
                    case SaveGameSyncStatus.RECONCILE:
                    case SaveGameSyncStatus.MERGE_RECONCILE:
                        Debug.Log($"slot_{slotIdx}: DELETED/RECONCILE/MERGE_RECONCILE: show badge. status:{status}");
                        showBadge = true;
                        break;

                    case SaveGameSyncStatus.MERGE_LOCAL:
                        break;
                    
                    case SaveGameSyncStatus.MERGE_REMOTE:
                        break;
                    
                    case SaveGameSyncStatus.MERGE:
                        break;
                }
            }

            oBadge.SetActive(showBadge);
        }
    
    }
}
