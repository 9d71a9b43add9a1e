/*
 * Builds two debug-panel tabs whose buttons stage combinations of local and cloud save-slot
 * contents for exercising slot sync and conflict handling. Start creates mock saves from a freshly
 * reset metagame, passes them through modifier lambdas that change versions, timestamps, GUIDs,
 * achievements or run state, then writes them locally through SaveGameManager.PutSlot or remotely
 * through the cloud service. Conflict buttons run a timed coroutine that turns the slots screen's
 * syncing off, writes the remote side, writes the local side three seconds later and turns syncing
 * back on after three more. The lambdas share the cloud service field and the captured lastMock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Map.DebugStuff
{
    public class SlotsDebugPanel : MonoBehaviour
    {
        /// <summary>
        /// Stays null when the platform manager is not valid or the service is not an
        /// IServiceCloudSave; every use goes through ?. so remote steps are then skipped while
        /// local writes still run.
        /// </summary>
        IServiceCloudSave cloudSrv;

        void Start()
        {
            DebugPanelController panel = DebugPanelController.GetDebugPanel();
            // Without a debug panel no tabs are built and the cloud service is never looked up.
            if (panel == null) return;
            if (PlatformManager.IsInstanceValid)
                cloudSrv = PlatformManager.Instance.GetService(ServiceType.CLOUD_SAVE) as IServiceCloudSave;

            // Holds a clone of the most recent MOCK result, taken before any modifier touches it.
            // Buttons that mock the local side and then read lastMock send the remote an
            // unmodified baseline of the same save, e.g. "session= L-new" gives local a +120 s
            // timestamp and new revGuid while remote keeps the original values. It is null until
            // MOCK first runs.
            SaveGame lastMock = null;
            Func<SaveGame> MOCK = () =>
            {
                // Each call reloads empty, sets one starting hero and opens a new forest adventure
                // before capturing a save, so every mock starts from the same setup.
                MetagameManager meta = MetagameManager.instanceNoLoad;
                ((SaveGameManager)meta.SaveGameManager).LoadEmpty();
                IHeroManager heroMgr = meta.HeroManager;
                heroMgr.StartingHeroes = new List<string> { "Gerald" };
                meta.Player.AdventureManager.CreateNewAdventure("forest", false);
                SaveGame d = meta.SaveGameManager.CreateSaveGame();
                // Ten seconds in the past so every modifier's timestamp is later: with now = 1000
                // a plain mock has 990, MBETTER 1001, MBETTER2 1002, MFUTURE 1120.
                d.timestamp = Util.UnixEpochNowSeconds() - 10;
                d.run.activeRun = false;
                lastMock = d.Clone();
                return d;
            };

            // Raises both minVersion and saveVersion to 999; like the other modifiers it mutates
            // and returns the same instance, so modifiers can be chained.
            Func<SaveGame, SaveGame> MFORCE = (d) =>
            {
                d.minVersion = 999;
                d.saveVersion = 999;
                return d;
            };

            // Replaces revGuid but keeps sessionGuid, unlike MBETTER, RUNON and RUNOFF, which
            // replace both.
            Func<SaveGame, SaveGame> MFUTURE = (d) =>
            {
                d.timestamp = Util.UnixEpochNowSeconds() + 120;
                d.revGuid = Guid.NewGuid().ToString();
                return d;
            };

            // Adds one completed, seen achievement. MBETTER2 adds a different one with timestamp
            // +2, so "mixed metagame" and "CONFL MERGE" give each side an achievement the other
            // lacks.
            Func<SaveGame, SaveGame> MBETTER = (d) =>
            {
                d.achievementData.states.Add(new Model.Metagame.Achievements.AchievementState()
                {
                    id = "one_of_each_party",
                    status = Model.Metagame.Achievements.AchievementStateStatus.CompletedAndNotified,
                    currents = new int[1],
                    seen = true
                });
                d.timestamp = Util.UnixEpochNowSeconds() + 1;
                d.revGuid = Guid.NewGuid().ToString();
                d.sessionGuid = Guid.NewGuid().ToString();
                return d;
            };

            Func<SaveGame, SaveGame> MBETTER2 = (d) =>
            {
                d.achievementData.states.Add(new Model.Metagame.Achievements.AchievementState()
                {
                    id = "orc_cleaver_unlock",
                    status = Model.Metagame.Achievements.AchievementStateStatus.CompletedAndNotified,
                    currents = new int[1],
                    seen = true
                });
                d.timestamp = Util.UnixEpochNowSeconds() + 2;
                d.revGuid = Guid.NewGuid().ToString();
                d.sessionGuid = Guid.NewGuid().ToString();
                return d;
            };

            Func<SaveGame, SaveGame> RUNON = (d) =>
            {
                d.run.activeRun = true;
                d.timestamp = Util.UnixEpochNowSeconds() + 1;
                d.revGuid = Guid.NewGuid().ToString();
                d.sessionGuid = Guid.NewGuid().ToString();
                return d;
            };

            // Swaps in a new empty run rather than only clearing activeRun as MOCK does.
            Func<SaveGame, SaveGame> RUNOFF = (d) =>
            {
                d.run = SaveGameRun.CreateEmpty();
                d.timestamp = Util.UnixEpochNowSeconds() + 1;
                d.revGuid = Guid.NewGuid().ToString();
                d.sessionGuid = Guid.NewGuid().ToString();
                return d;
            };

            Action<int, SaveGame> SETSLOT = (idx, saveGame) =>
            {
                SaveGameManager.PutSlot(idx, saveGame);
            };

            // DebugBreakETag runs before the local write and OnSlotSaved after it, so the cloud
            // service is told of the save only once its tag for the slot has been broken.
            Action<int, SaveGame> PUTCONFL = (idx, saveGame) =>
            {
                cloudSrv?.DebugBreakETag(idx);
                SaveGameManager.PutSlot(idx, saveGame);
                cloudSrv?.OnSlotSaved(idx, saveGame);
            };

            // Writes only the cloud copy, as indented JSON under key slot_{idx} with mode
            // "overwrite"; the local slot is untouched.
            Action<int, SaveGame> UPOVW = (idx, saveGame) =>
            {
                string json = JsonUtility.ToJson(saveGame, true);
                cloudSrv?.Push($"slot_{idx}", json, "overwrite");
            };

            // Both deletes pass false; "L-EMPTY R-DELET" and the "R-DELET" buttons call the cloud
            // DeleteSlot with true instead.
            Action<int, bool> DELSLOT = (idx, alsoCloud) =>
            {
                SaveGameManager.DeleteSlot(idx, false);
                cloudSrv?.DeleteSlot(idx, false);
            };

            // Does nothing when no UISlotsScreen is in the scene.
            Action SYNCOFF = () =>
            {
                var sloter = FindObjectOfType<UISlotsScreen>();
                if (sloter)
                {
                    sloter.forceDisableSyncSlots = true;
                    Debug.Log("UISlotsScreen sync slots DISABLED");
                }
            };

            Action SYNCON = () =>
            {
                var sloter = FindObjectOfType<UISlotsScreen>();
                if (sloter)
                {
                    sloter.forceDisableSyncSlots = false;
                    Debug.Log("UISlotsScreen sync slots ENABLED");
                }
            };

            // Timeline: at 0 s syncing off and a1, at 3 s a2, at 6 s syncing on. The coroutine
            // belongs to this component, so deactivating or destroying it mid-sequence stops it
            // before SYNCON runs.
            Action<Action,Action> SEQ = (a1, a2) =>
            {
                StartCoroutine(Sequence());
                IEnumerator Sequence()
                {
                    SYNCOFF();
                    a1();
                    yield return new WaitForSeconds(3f);
                    a2();
                    yield return new WaitForSeconds(3f);
                    SYNCON();
                    yield break;
                }
            };


            Action<DebugPanelTab, string, Action<DebugPanelButton>> ABTN = (targetTab, title, action) =>
            {
                targetTab.genericPanel.AddButton(title, action);
            };

            DebugPanelTab tab = panel.AddTab("SLOTS TEST");

            // Labels name the local (L, written via SETSLOT) and remote (R, written via UPOVW or
            // cloud DeleteSlot) state of slot 1: EMPTY is deleted, VALID a plain mock, FORCE an
            // MFORCE mock, DELET a cloud delete with true.
            ABTN.Invoke(tab, "L-EMPTY R-EMPTY", (button) =>
            {
                DELSLOT(1, true);
            });

            ABTN.Invoke(tab, "L-EMPTY R-VALID", (button) =>
            {
                DELSLOT(1, false);
                UPOVW(1, MOCK());
            });

            ABTN.Invoke(tab, "L-EMPTY R-FORCE", (button) =>
            {
                DELSLOT(1, false);
                UPOVW(1, MFORCE(MOCK()));
            });

            ABTN.Invoke(tab, "L-EMPTY R-DELET", (button) =>
            {
                DELSLOT(1, false);
                cloudSrv?.DeleteSlot(1, true);
            });

            ABTN.Invoke(tab, "L-VALID R-EMPTY", (button) =>
            {
                SETSLOT(1, MOCK());
                cloudSrv?.DeleteSlot(1, false);
            });

            ABTN.Invoke(tab, "L-VALID R-FORCE", (button) =>
            {
                SETSLOT(1, MOCK());
                UPOVW(1, MFORCE(MOCK()));
            });

            // NEW writes a plain mock locally; the OLD variant below writes one 120 s ahead. The
            // cloud delete is issued first in both.
            ABTN.Invoke(tab, "L-VALID R-DELET NEW", (button) =>
            {
                cloudSrv?.DeleteSlot(1, true);
                SETSLOT(1, MOCK());
            });

            ABTN.Invoke(tab, "L-VALID R-DELET OLD", (button) =>
            {
                cloudSrv?.DeleteSlot(1, true);
                SETSLOT(1, MFUTURE(MOCK()));
            });

            ABTN.Invoke(tab, "L-FORCE R-EMPTY", (button) =>
            {
                SETSLOT(1, MFORCE(MOCK()));
                cloudSrv?.DeleteSlot(1, false);
            });

            ABTN.Invoke(tab, "L-FORCE R-VALID", (button) =>
            {
                SETSLOT(1, MFORCE(MOCK()));
                UPOVW(1, MOCK());
            });

            ABTN.Invoke(tab, "L-FORCE R-FORCE", (button) =>
            {
                SETSLOT(1, MFORCE(MOCK()));
                UPOVW(1, MFORCE(MOCK()));
            });

            ABTN.Invoke(tab, "L-FORCE R-DELET NEW", (button) =>
            {
                cloudSrv?.DeleteSlot(1, true);
                SETSLOT(1, MFORCE(MOCK()));
            });

            ABTN.Invoke(tab, "L-FORCE R-DELET OLD", (button) =>
            {
                cloudSrv?.DeleteSlot(1, true);
                SETSLOT(1, MFUTURE(MFORCE(MOCK())));
            });

            // lastMock is read after MOCK runs, so both sides get identical content.
            ABTN.Invoke(tab, "equal", (button) =>
            {
                SETSLOT(1, MOCK());
                UPOVW(1, lastMock.Clone());
            });

            ABTN.Invoke(tab, "session= L-new", (button) =>
            {
                SETSLOT(1, MFUTURE(MOCK()));
                UPOVW(1, lastMock.Clone());
            });

              // Local and remote both carry timestamp now + 1 but differ in achievements versus
              // active run.
              ABTN.Invoke(tab, "L-better R-run", (button) =>
            {
                SETSLOT(1, MBETTER(MOCK()));
                UPOVW(1, RUNON(lastMock.Clone()));
            });

              ABTN.Invoke(tab, "L-run R-better", (button) =>
            {
                SETSLOT(1, RUNON(MOCK()));
                UPOVW(1, MBETTER(lastMock.Clone()));
            });

              // Two separate MOCK calls, so each side gets its own fresh revGuid and sessionGuid.
              ABTN.Invoke(tab, "both runs", (button) =>
            {
                SETSLOT(1, RUNON(MOCK()));
                UPOVW(1, RUNON(MOCK()));
            });

              ABTN.Invoke(tab, "L-run", (button) =>
            {
                SETSLOT(1, RUNON(MOCK()));
                UPOVW(1, RUNOFF(MOCK()));
            });

              ABTN.Invoke(tab, "R-run", (button) =>
            {
                SETSLOT(1, RUNOFF(MOCK()));
                UPOVW(1, RUNON(MOCK()));
            });

            ABTN.Invoke(tab, "mixed metagame", (button) =>
            {
                SETSLOT(1, MBETTER(MOCK()));
                UPOVW(1, MBETTER2(MOCK()));
            });

            // Remote is written first at now + 120; three seconds later the local copy, stamped
            // now − 10, is saved through PUTCONFL.
            ABTN.Invoke(tab, "CONFL REMOTE NEWER", (button) =>
            {
                SEQ(() =>
                {
                    UPOVW(1, MFUTURE(MOCK()));
                },
                () =>
                {
                    PUTCONFL(1, MOCK());
                });
            });

            // Remote has an emptied run and local an active one; the next button reverses the
            // sides.
            ABTN.Invoke(tab, "CONFL MERGE LOCAL", (button) =>
            {
                SEQ(()=>
                {
                    UPOVW(1, RUNOFF(MOCK()));
                },
                ()=>
                {
                    PUTCONFL(1, RUNON(MOCK()));
                });
            });

            ABTN.Invoke(tab, "CONFL MERGE REMOTE", (button) =>
            {
                SEQ(() =>
                {
                    UPOVW(1, RUNON(MOCK()));
                },
                () =>
                {
                    PUTCONFL(1, RUNOFF(MOCK()));
                });
            });

            ABTN.Invoke(tab, "CONFL MERGE", (button) =>
            {
                SEQ(() =>
                {
                    UPOVW(1, MBETTER2(MOCK()));
                },
                () =>
                {
                    PUTCONFL(1, MBETTER(MOCK()));
                });
            });

            // Both sides have an active run, each with its own GUIDs.
            ABTN.Invoke(tab, "CONFL MERGE_RECONCILE", (button) =>
            {
                SEQ(() =>
                {
                    UPOVW(1, RUNON(MOCK()));
                },
                () =>
                {
                    PUTCONFL(1, RUNON(MOCK()));
                });
            });

            // Only the remote copy carries the raised versions.
            ABTN.Invoke(tab, "CONFL RECONCILE", (button) =>
            {
                SEQ(() =>
                {
                    UPOVW(1, MFORCE(MOCK()));
                },
                () =>
                {
                    PUTCONFL(1, MOCK());
                });
            });

            // Reassigning tab only redirects later buttons; the ones already added stay on the
            // first tab.
            tab = panel.AddTab("SLOTS MISC");

            // Each iteration calls MOCK, so the three slots get separately built saves and
            // lastMock ends as slot 3's clone.
            ABTN.Invoke(tab, "LOCAL FILL", (button) =>
            {
                for (int i = 1; i <= 3; ++i)
                {
                    SaveGameManager.PutSlot(i, MOCK());
                }
            });

            // Pushes key "ping" with mode "overwrite", not a slot key.
            ABTN.Invoke(tab, "REMOTE REFRESH", (button) =>
            {
                cloudSrv?.Push("ping", "ping", "overwrite");
            });

            // Deletes remote slots 1 to 3 and leaves the local slots alone.
            ABTN.Invoke(tab, "REMOTE CLEAR", (button) =>
            {
                for (int i = 1; i <= 3; ++i)
                {
                    cloudSrv?.DeleteSlot(i, false);
                }
            });
        }
    }
}
