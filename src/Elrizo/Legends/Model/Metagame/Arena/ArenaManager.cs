/*
 * Manages one arena run and the daily challenge built on it. A single seed drives seededRandom,
 * which picks the combat, generates the party, assigns diversifiers and later yields the combat
 * seed. Because of that, the same seed reproduces the same arena as long as these draws keep their
 * order. RefreshLeaderboardInfo fills a LeaderboardConfig through asynchronous service callbacks,
 * and DailyPlayableStatus, GetDailySeed and the timer methods read the result. Init must run
 * before the diversifier configs are read. SetupArena must run before StartedCombat,
 * RefreshDifficulty or GetSeed, and ClearArena resets the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Adventures;
using Elrizo.Legends.Model.Metagame.Cheats;
using Elrizo.Legends.Model.Metagame.Heroes;
using Elrizo.Legends.Model.Metagame.Map;
using Elrizo.Legends.Model.Metagame.Map.Quests;
using Elrizo.Legends.Services;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Hud.VictoryWindow.HeroProgress;
using Elrizo.Legends.View.Utils.Random;
using UnityEngine;

namespace Elrizo.Legends.Model.Metagame.Arena
{
    /// <summary>
    /// Serializable so JsonUtility can fill it; each field is matched to the JSON key of the same
    /// name.
    /// </summary>
    [Serializable]
    public class ArenaDiversifier
    {
        public string id;
        public int impact;
        public List<string> blocks;
        public string mainSkill;
    }

    [Serializable]
    public class ArenaDiversifiersConfig
    {
        public List<ArenaDiversifier> diversifiers;

        /// <summary>
        /// The text goes through Util.StripComments before JsonUtility maps it onto the fields, so
        /// the config file can carry comments.
        /// </summary>
        public static ArenaDiversifiersConfig Parse(string text)
        {
            return JsonUtility.FromJson<ArenaDiversifiersConfig>(Util.StripComments(text));
        }
    }

    public class ArenaEditorHelpers
    {
    }
}

namespace Elrizo.Legends.Model.Metagame.Arena
{
    /// <summary>
    /// Holder that RefreshLeaderboardInfo creates empty and its service callbacks fill in later, so
    /// its members may still be null or false right after a refresh.
    /// </summary>
    public class LeaderboardConfig
    {
        public List<LeaderboardInfo> leaderboards;


        /// <summary>
        /// Daily is the first entry of leaderboards and Weekly is the second; both are null while
        /// leaderboards is still null.
        /// </summary>
        public LeaderboardInfo Daily => leaderboards?.GetValueOrDefault(0);
        public LeaderboardInfo Weekly => leaderboards?.GetValueOrDefault(1);

        public bool RequiresOSUpgrade { get; set; } = false;

        public bool NeedsLoginGamecenter { get; set; } = false;

        public LeaderboardScore DailyScore { get; set; } = null;

        /// <summary>
        /// A stored score counts only if it belongs to the current daily period, meaning its
        /// startDate matches Daily.startDate, and it carries a nonzero date; a score from
        /// yesterday's board is rejected.
        /// </summary>
        public bool IsDailyScoreValid()
        {
            if (DailyScore == null || Daily == null)
                return false;

            if (DailyScore.startDate != Daily.startDate)
                return false;

            if (DailyScore.date == 0)
                return false;

            return true;
        }
    }
}

namespace Elrizo.Legends.Model.Metagame.Arena
{
    public class ArenaManager : IArenaManager
    {
        public const string ArenaSummaryConfigPath = "Balance/AdventureSummary/ArenaSummaryConfig";

        public const int ScoreDevelopmentOffset = -10000000;

        /// <summary>
        /// Seconds added to the next daily start in TimeToNextDailyRaw, so the countdown ends
        /// slightly after the reset.
        /// </summary>
        public const int TIME_TO_NEXT_DAILY_RESET_OFFSET = 10;

        private List<SaveGameOverrideNew.HeroOverrideInfo> heroesConfig;
        private List<Hero> heroes;
        private MapQuestStatus questStatus;

        public IHeroManager heroManager;
        public IAdventureManager adventureManager;
        public IMapManager mapManager;
        ArenaDiversifiersConfig arenaDiversifiersConfig;

        /// <summary>
        /// Counters for the score summary; AdventureSummaryIncrement adds to them, StartedCombat
        /// replaces them and CalculateScore reads them.
        /// </summary>
        private SerializableAbilityContext _context = new SerializableAbilityContext();

        RandomProvider seededRandom = null;

        /// <summary>
        /// seed drives seededRandom, combatSeed is drawn from seededRandom once per run, and
        /// serverSeed comes from the challenge service.
        /// </summary>
        int? seed = null;
        int? combatSeed = null;
        int? serverSeed = null;

        RandomProvider combatRandom = null;


        private List<string> activeDiversifiers = new List<string>();

        private LeaderboardConfig leaderboardConfig = null;

        private DailyConfigInfo dailyConfigInfo = null;

        private bool isDailyChallenge = false;

        private VersionInformation versionInformation = null;

        /// <summary>
        /// When set, DailyPlayableStatus returns this value before any real check.
        /// </summary>
        private DailyPlayableStatus? FAKEDailyPlayableStatus = null;

        public static bool USE_REMOTE_DAILY_CONFIG = true;


        /// <summary>
        /// Must run before ActiveDiversifiersConfigs or ArenaDiversifiersConfig are read, since
        /// both use the parsed config.
        /// </summary>
        public void Init()
        {
            var arenaDiversifiersConfigText = ResourcesWrapper.Load<UnityEngine.TextAsset>("Balance/Arena/ArenaDiversifiers");
            arenaDiversifiersConfig = ArenaDiversifiersConfig.Parse(arenaDiversifiersConfigText.text);

            versionInformation = VersionInformation.Load();
        }

        public bool IsInArena
        {
            get { return Combat != null; }
        }

        /// <summary>
        /// Only per-run state is reset; serverSeed, the fake status, the diversifier config and
        /// _context survive. Clear empties the existing list object, so a list obtained earlier
        /// from ActiveDiversifiers is emptied as well.
        /// </summary>
        public void ClearArena()
        {
            Combat = null;
            questStatus = null;
            heroes = null;
            heroesConfig = null;

            mapManager.ClearFightResult();

            seededRandom = null;
            seed = null;
            combatRandom = null;
            combatSeed = null;

            isDailyChallenge = false;
            leaderboardConfig = null;
            dailyConfigInfo = null;
            activeDiversifiers.Clear();
        }

        public void SetSeed(int? theSeed)
        {
            seed = theSeed;
        }

        /// <summary>
        /// Reading Value on a null int? throws InvalidOperationException.
        /// </summary>
        public int GetSeed()
        {
            // always set seed before getting it, otherwise crash!
            return seed.Value;
        }

        /// <summary>
        /// The server seed wins only when the data server is enabled and a challenge response
        /// supplied one. Otherwise the Daily board's startDate serves as the seed, and the result
        /// is -1 while no daily leaderboard is loaded.
        /// </summary>
        public int GetDailySeed()
        {
            if ((PlatformManager.Instance.GetService<IServiceAchievements>()?.IsDataServerEnabled() ??false) &&  serverSeed.HasValue)
            {
                return serverSeed.Value;
            }
            else
            {
                return leaderboardConfig?.Daily?.startDate ?? -1;
            }
        }

        public LeaderboardInfo LeaderboardInfo
        {
            get { return leaderboardConfig?.Daily; }
        }

        public DailyConfigInfo DailyConfigInfo
        {
            get { return dailyConfigInfo; }
        }

        public bool IsDailyChallenge()
        {
            return isDailyChallenge;
        }

        /// <summary>
        /// A fresh config replaces the old one at once, so the status reads PENDING until callbacks
        /// arrive. Leaderboard callbacks write to the captured lbConfig, so late replies from an
        /// older refresh land on a discarded object. The dailyConfigInfo and serverSeed callbacks
        /// write to the fields directly.
        /// </summary>
        public void RefreshLeaderboardInfo()
        {
            LeaderboardConfig lbConfig = new LeaderboardConfig();
            this.leaderboardConfig = lbConfig;
            dailyConfigInfo = null;

            IServiceAchievements serviceAchievements = PlatformManager.Instance.GetService<IServiceAchievements>();
            // A missing service skips this check and is handled by the later null checks.
            if (serviceAchievements != null && !serviceAchievements.IsReady())
            {
                // With the service present but not ready, nothing is loaded and the status becomes
                // LOGIN_GAMECENTER.
                leaderboardConfig.NeedsLoginGamecenter = true;
            }
            else
            {
                if (serviceAchievements != null &&
                    !serviceAchievements.IsDataServerEnabled())
                {
                    serviceAchievements?.LoadLeaderboardInfo(new List<string>() { serviceAchievements?.GetLeaderboardDailyId(), serviceAchievements?.GetLeaderboardWeeklyId() }, (IRequest request, LeaderboardInfoContainer info) =>
                    {
                        var errorCode = request.GetErrorCode();
                        // Leaderboards are still taken from the reply even when the OS-upgrade
                        // error is flagged.
                        if (errorCode == RequestError.KREQ_ERR_LB_INFO_OS_UPGRADE_NEEDED)
                        {
                            lbConfig.RequiresOSUpgrade = true;
                        }

                        lbConfig.leaderboards = info?.leaderboards;
                    });
                }
                else
                {
                    // This branch also runs when the service is missing, but the null-conditional
                    // call then does nothing. One reply provides the daily config, leaderboards
                    // and server seed together.
                    serviceAchievements?.LoadChallengeInfo((info) =>
                    {
                        if (info != null)
                        {
                            dailyConfigInfo = info.dailyConfig;
                            lbConfig.leaderboards = info.leaderboards;
                            serverSeed = info.seed;
                        }
                    });
                }

                // The daily score is requested in both loading branches, so IsDailyScoreValid can
                // compare it with the Daily board.
                serviceAchievements?.LoadLeaderboardScore(serviceAchievements?.GetLeaderboardDailyId(), (request, info) => {
                    lbConfig.DailyScore = info;
                });
            }



            if (USE_REMOTE_DAILY_CONFIG == true)
            {
                // The separate remote daily config is fetched only when the data server is
                // disabled; otherwise it arrives with the challenge info.
                if (serviceAchievements != null && !serviceAchievements.IsDataServerEnabled())
                {
                    serviceAchievements?.LoadDailyConfigInfo((request, info) =>
                    {
                        dailyConfigInfo = info;
                    });
                }
            }
            else
            {
                //for tests
                dailyConfigInfo = new DailyConfigInfo()
                {
                    minVersion = "0.0.0|0|0|0",
                    maxVersion = null
                };
            }
        }

        public void SetFakeDailyPlayableStatus(DailyPlayableStatus? playableStatus)
        {
            FAKEDailyPlayableStatus = playableStatus;
        }

        /// <summary>
        /// The checks run in priority order: fake override, OS upgrade, login, missing data,
        /// version support. For example, a config with NeedsLoginGamecenter and no Daily board
        /// gives LOGIN_GAMECENTER, not PENDING.
        /// </summary>
        public DailyPlayableStatus DailyPlayableStatus
        {
            get
            {
                if (FAKEDailyPlayableStatus != null)
                {
                    // This is for FTUE tunning, user would receive PLAYABLE instead of UPDATE_APP status
                    return FAKEDailyPlayableStatus.Value;
                }

                if (leaderboardConfig != null && leaderboardConfig.RequiresOSUpgrade)
                {
                    return DailyPlayableStatus.NEED_OS_UPGRADE;
                }

                if (leaderboardConfig != null && leaderboardConfig.NeedsLoginGamecenter)
                {
                    return DailyPlayableStatus.LOGIN_GAMECENTER;
                }

                if (leaderboardConfig?.Daily == null || dailyConfigInfo == null)
                {
                    return DailyPlayableStatus.PENDING;
                }

                if (!dailyConfigInfo.IsSupported(versionInformation))
                {
                    return DailyPlayableStatus.UPDATE_APP;
                }

                return DailyPlayableStatus.PLAYABLE;
            }
        }

        /// <summary>
        /// Requires leaderboardConfig and its leaderboards to be loaded. Every board receives the
        /// same score and daily seed together with its own startDate.
        /// </summary>
        public void SubmitScore(int score)
        {
            var leaderboards = leaderboardConfig.leaderboards;
            // Report score for all leaderboards
            foreach (var lb in leaderboards)
            PlatformManager.Instance.GetService<IServiceAchievements>()?.SubmitScoreRecurring(lb.boardId, score, GetDailySeed(), lb.startDate);
        }

        /// <summary>
        /// The seed is fixed before SetupArena so that SetupArena does not draw a random one, and
        /// every player then gets the same daily arena.
        /// </summary>
        public void SetupArenaDaily()
        {
            seed = GetDailySeed();
            SetupArena(true);
            isDailyChallenge = true;
        }

        /// <summary>
        /// Random.Range with ints excludes the maximum, so a new seed falls in 1 to int.MaxValue -
        /// 1. The seed persists until ClearArena, so repeated calls rebuild the same arena.
        /// </summary>
        public void SetupArena(bool isDaily = false)
        {
            isDailyChallenge = isDaily;
            if (seed == null)
            {
                seed = UnityEngine.Random.Range(1, int.MaxValue);
            }

            seededRandom = PlatformManager.Instance.RandomProviderFactory.CreateRandomProvider((int)seed);

            var arenaDefinitionInfo = ArenaDefinitionHelper.LoadData(ArenaDefinitionHelper.LoadCombatCandidates("Combats").Random(seededRandom));
            SetupArena(arenaDefinitionInfo);
        }

        /// <summary>
        /// A null definition leaves Combat and the party unchanged and switches to an unseeded
        /// random. Party generation draws from seededRandom before diversifiers do, so reordering
        /// these steps changes what a given seed produces.
        /// </summary>
        public void SetupArena(ArenaDefinitionInfo arenaDefinitionInfo)
        {
            if (arenaDefinitionInfo != null)
            {
                Combat = arenaDefinitionInfo.combatId;

                var party = ArenaDefinitionGenerator.GenerateParty(arenaDefinitionInfo.partyVariants[0], seededRandom);
                ArenaDefinitionGenerator.AssignRandomSkills(party, seededRandom);

                SetParty(party);
            }
            else
            {
                // Balance tuning case
                seededRandom = PlatformManager.Instance.RandomProviderFactory.CreateRandomProvider();
            }

            AssignDiversifiers();

            // Each setup gets a new quest instance id.
            questStatus = new MapQuestStatus()
            {
                questInstanceId = Guid.NewGuid().ToString(),
                questName = "ARENA",
                encounters = null,
                nodeId = null,
            };

            questStatus.context.SetObject("variant", "1");
            questStatus.context.SetObject("partyVariant", "1");

            RefreshDifficulty();
        }

        /// <summary>
        /// Needs questStatus, so SetupArena must have run. The daily challenge forces Normal; only
        /// Easy maps to "0", and every other difficulty maps to "1".
        /// </summary>
        public void RefreshDifficulty()
        {
            var diff = adventureManager.SelectedAdventureDifficulty;
            if (IsDailyChallenge())
            {
                diff = AdventureDifficulty.Normal;
            }

            var diffVariant = diff == AdventureDifficulty.Easy ? "0" : "1";
            questStatus.context.SetObject("diffVariant", diffVariant);
        }

        private void AssignDiversifiers()
        {
            activeDiversifiers = ArenaDefinitionGenerator.AssignDiversifiers(seededRandom);
        }

        public string Combat { get; set; }

        public void SetParty(List<SaveGameOverrideNew.HeroOverrideInfo> heroes)
        {
            heroesConfig = heroes;
            this.heroes = InstantiateHeroes();
        }

        public List<SaveGameOverrideNew.HeroOverrideInfo> GetParty()
        {
            return heroesConfig;
        }

        public List<Hero> GetHeroes()
        {
            return heroes;
        }

        /// <summary>
        /// Archetypes starting with "#" are skipped. Each remaining hero is created from the
        /// definition whose uniqueId matches and whose level stat rounds to 1, and an exception is
        /// thrown if none exists.
        /// </summary>
        private List<Hero> InstantiateHeroes()
        {
            List<Hero> heroes = new List<Hero>();

            foreach (SaveGameOverrideNew.HeroOverrideInfo heroInfo in heroesConfig)
            {
                if (heroInfo.archetype.StartsWith("#"))
                {
                    continue;
                }

                UnitDefinition lvl1Definition = UnityDefinitionsParser.instance.Definitions.Values.FirstOrDefault(delegate (UnitDefinition definition)
                {
                    return definition.uniqueId == heroInfo.archetype && Mathf.RoundToInt(definition.stats.GetValueOrDefault("level", -1)) == 1;
                });

                if (lvl1Definition == null)
                {
                    throw new Exception("Arena: could not find hero lvl1 with uniqueId: " + heroInfo.archetype);
                }

                Hero hero = heroManager.CreateHero(lvl1Definition.id);

                // Each skill variant gives one level-up until the hero reaches top level. A blank
                // variant, or one already in the hero definition's skills, levels up with a null
                // skill. For example, ["", "X"] gives two level-ups, the first with null.
                for (var i = 0; heroInfo.skillVariants != null && i < heroInfo.skillVariants.Count; i++)
                {
                    if (!hero.CheckReachedTopLevel())
                    {
                        var skillVariant = heroInfo.skillVariants[i];

                        var chosenSkill = string.IsNullOrWhiteSpace(skillVariant) ? null : skillVariant.Trim();
                        if (hero.heroDefinition.skills.Contains(chosenSkill))
                            chosenSkill = null;
                        hero.SetLevelUP(chosenSkill);
                    }
                }

                heroes.Add(hero);
            }

            return heroes;
        }

        /// <summary>
        /// Requires SetParty to have run, since heroes is null before that.
        /// </summary>
        public List<UnitDefinition> GetPartyUnits()
        {
            List<UnitDefinition> partyUnits = heroes.Select(delegate (Hero hero)
            {
                return heroManager.UnitDefinitionForHero(hero);
            }).ToList();
            return partyUnits;
        }

        public MapQuestStatus QuestStatus
        {
            get { return questStatus; }
        }

        public RandomProvider CombatRandom
        {
            get { return combatRandom; }
        }

        /// <summary>
        /// Adds to the stored counter; for example, a current value of 3 and an increment of 2
        /// store 5.
        /// </summary>
        public void AdventureSummaryIncrement(string id, int increment)
        {
            int current = _context.GetInt(id);
            _context.SetInt(id, current + increment);
        }


        public MapQuestDefinition ArenaQuestDefinition()
        {
            return new MapQuestDefinition()
            {
                encounters = ArenaDefinitionHelper.LoadCombatCandidates(null), //hack
                id = "ArenaQuest"
            };
        }

        public List<string> ActiveDiversifiers
        {
            get { return activeDiversifiers; }
            set { activeDiversifiers = value; }
        }

        /// <summary>
        /// The result keeps the config file's order; active ids missing from the config are
        /// dropped.
        /// </summary>
        public List<ArenaDiversifier> ActiveDiversifiersConfigs
        {
            get { return arenaDiversifiersConfig.diversifiers.Where(diversifier => activeDiversifiers.Contains(diversifier.id)).ToList(); }
        }

        public bool IsDiversifierActive(string diversifierId)
        {
            return activeDiversifiers.Contains(diversifierId);
        }

        public ArenaDiversifiersConfig ArenaDiversifiersConfig
        {
            get { return arenaDiversifiersConfig; }
        }

        public AdventureSummaryTotal CalculateScore()
        {
            return AdventureSummaryCalculator.CalcSummary(ArenaSummaryConfigPath, _context);
        }

        /// <summary>
        /// The combat seed is drawn only once per run, so later combats before ClearArena replay
        /// the same combat random sequence. Each call rebuilds combatRandom from that seed and
        /// resets the summary counters.
        /// </summary>
        public void StartedCombat()
        {
            _context = new SerializableAbilityContext();
            if (combatSeed == null)
            {
                int randomInt = seededRandom.Next(0, int.MaxValue);
                combatSeed = randomInt;
            }

            combatRandom = PlatformManager.Instance.RandomProviderFactory.CreateRandomProvider((int)combatSeed);
        }

        /// <summary>
        /// The played marker is stored as the run's seed, which WasDailyPlayed compares against the
        /// current daily seed.
        /// </summary>
        public void FinishedStartedCombat()
        {
            if (isDailyChallenge)
            {
                // Store daily as played once the fight is started
                UserSettings.Set("DAILY_CHALLENGE_PLAYED", (int)seed);
            }
        }

        /// <summary>
        /// If no daily seed is available and nothing is stored, both sides are -1 and this returns
        /// true.
        /// </summary>
        public bool WasDailyPlayed()
        {
            var lastPlayedDailySeed = UserSettings.Get("DAILY_CHALLENGE_PLAYED", -1);

            return GetDailySeed() == lastPlayedDailySeed;
        }

        public void ClearPlayedDaily()
        {
            UserSettings.Del("DAILY_CHALLENGE_PLAYED");
        }

        /// <summary>
        /// Returns -1 when the daily has not been played or no Daily board is loaded.
        /// </summary>
        public int TimeToNextDaily()
        {
            if (!WasDailyPlayed() || leaderboardConfig?.Daily == null)
                return -1;

            return TimeToNextDailyRaw();
        }

        /// <summary>
        /// Requires a loaded Daily board. For example, a nextStartDate of 1000 and a current time
        /// of 900 give 1010 - 900 = 110 seconds; once that time has passed, the result is clamped
        /// to 0.
        /// </summary>
        public int TimeToNextDailyRaw()
        {
            var offset = TIME_TO_NEXT_DAILY_RESET_OFFSET;
            var sinceLastDailyStart = leaderboardConfig.Daily.nextStartDate + offset;
            var currentTime = Util.UnixEpochNowSeconds();

            var diff = (int) (sinceLastDailyStart - currentTime);
            diff = Math.Max(0, diff);

            return diff;
        }

        public string ArenaUnlockAchievement
        {
            get { return "adventure_completed_forest"; }
        }

        public void ShowDailyLeaderboard()
        {
            var serviceAchievements = PlatformManager.Instance.GetService<IServiceAchievements>();
            serviceAchievements?.ShowLeaderboard(serviceAchievements?.GetLeaderboardDailyId());
        }

        /// <summary>
        /// Returns null unless the loaded daily score belongs to the current daily period.
        /// </summary>
        public long? CurrentScore()
        {
            if (leaderboardConfig?.IsDailyScoreValid() != true)
            {
                return null;
            }

            return leaderboardConfig?.DailyScore.score;
        }
    }
}
