/*
 * Shows four arena leaderboards, daily or weekly and global or friends, each in its own panel.
 * LoadLeaderboardsData clears all boards and sends six asynchronous requests through the
 * achievements service: the player's score for each period and the top rows for each board. Their
 * callbacks only store data and set flags. Update checks the active board every frame and builds
 * its rows once when both the player score and the entries have arrived. The isDaily and isGlobal
 * properties switch the visible panel, subtitle and toggle images. Awake must run before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
    public class UIArenaLeaderboards : MonoBehaviour
    {
        /// <summary>
        /// The values double as indexes into boardData and into the panel visibility loop, so their
        /// order must match those arrays.
        /// </summary>
        private enum LeaderboardType
        {
            DailyGlobal = 0,
            DailyFriends = 1,
            WeeklyGlobal = 2,
            WeeklyFriends = 3,
        }

        private LeaderboardType activeLeaderboard;

        /// <summary>
        /// State for one board. Rows are built only after both received flags are set. The
        /// initialized flag stops the board from being built twice in one load.
        /// </summary>
        private class BoardData
        {
            public Transform boardParent;
            public LeaderboardScore playerScore;
            public bool playerScoreReceived;
            public List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
            public bool entriesReceived;
            public bool initialized;
        }

        private BoardData[] boardData;
        /// <summary>
        /// Used both as the number of rows requested and as the maximum shown. The last slot may be
        /// taken by the player's own row.
        /// </summary>
        public int dataRowCount;

        public bool IsUIActive => canvasGroup.interactable;


        public CanvasGroup canvasGroup;


        [SerializeField] private GameObject dataRowPrefab;
        [SerializeField] private Transform boardDailyGlobal;
        [SerializeField] private Transform boardDailyFriends;
        [SerializeField] private Transform boardWeeklyGlobal;
        [SerializeField] private Transform boardWeeklyFriends;

        [SerializeField] private UIToggleButtonStatusImages globalButton;
        [SerializeField] private UIToggleButtonStatusImages friendsButton;
        [SerializeField] private UIToggleButtonStatusImages dailyButton;
        [SerializeField] private UIToggleButtonStatusImages weeklyButton;
        [SerializeField] private TextMeshProUGUI subtitleText;

        [SerializeField] private string localizationKeyDailyGlobal;
        [SerializeField] private string localizationKeyWeeklyGlobal;
        [SerializeField] private string localizationKeyDailyFriends;
        [SerializeField] private string localizationKeyWeeklyFriends;
        private bool _isDaily = true;

        private bool _isGlobal = true;

        /// <summary>
        /// The setter stores the value, then recomputes the active board from both flags, which
        /// also refreshes panels, subtitle and buttons.
        /// </summary>
        public bool isGlobal
        {
            get => _isGlobal;
            set
            {
                _isGlobal = value;
                UpdateActiveLeaderboard();
            }
        }

        public bool isDaily
        {
            get => _isDaily;
            set
            {
                _isDaily = value;
                UpdateActiveLeaderboard();
            }
        }

        private Animator animator;

        private void Awake()
        {
            // One BoardData per enum member, indexed by the enum value.
            boardData = new BoardData[Enum.GetNames(typeof(LeaderboardType)).Length];
            for (int i = 0; i < boardData.Length; i++)
            {
                boardData[i] = new BoardData();
            }

            boardData[(int) LeaderboardType.DailyGlobal].boardParent = boardDailyGlobal;
            boardData[(int) LeaderboardType.DailyFriends].boardParent = boardDailyFriends;
            boardData[(int) LeaderboardType.WeeklyGlobal].boardParent = boardWeeklyGlobal;
            boardData[(int) LeaderboardType.WeeklyFriends].boardParent = boardWeeklyFriends;

            // The animator is optional; opening the board only plays an animation when one is
            // present.
            animator = GetComponent<Animator>();
        }

        public void LoadLeaderboardsData()
        {
            // Clear previous data
            for (int i = 0; i < boardData.Length; i++)
            {
                // Rows from the previous load are destroyed and all flags are reset, so every
                // board waits for fresh data before it is built again.
                RemoveData(boardData[i].boardParent);
                boardData[i].playerScore = null;
                boardData[i].playerScoreReceived = false;
                boardData[i].entries.Clear();
                boardData[i].entriesReceived = false;
                boardData[i].initialized = false;
            }

            var serviceAchievements = PlatformManager.Instance.GetService<IServiceAchievements>();
            // Without a ready service no requests are sent, the flags stay false and no board is
            // ever built, though the panel still switches and opens.
            if (serviceAchievements != null && serviceAchievements.IsReady())
            {
                string dailyLeaderboardName = serviceAchievements.GetLeaderboardDailyId();
                string weeklyLeaderboardName = serviceAchievements.GetLeaderboardWeeklyId();

                // Global and friends boards of the same period share one leaderboard id, so one
                // player-score result fills both.
                serviceAchievements.LoadLeaderboardScore(dailyLeaderboardName, (request, info) =>
                {
                    boardData[(int) LeaderboardType.DailyGlobal].playerScore = info;
                    boardData[(int) LeaderboardType.DailyGlobal].playerScoreReceived = true;
                    boardData[(int) LeaderboardType.DailyFriends].playerScore = info;
                    boardData[(int) LeaderboardType.DailyFriends].playerScoreReceived = true;
                });

                serviceAchievements.LoadLeaderboardScore(weeklyLeaderboardName, (request, info) =>
                {
                    boardData[(int) LeaderboardType.WeeklyGlobal].playerScore = info;
                    boardData[(int) LeaderboardType.WeeklyGlobal].playerScoreReceived = true;
                    boardData[(int) LeaderboardType.WeeklyFriends].playerScore = info;
                    boardData[(int) LeaderboardType.WeeklyFriends].playerScoreReceived = true;
                });

                // A null entry list counts as an empty result but still sets the flag. The board
                // is then built with no rows instead of waiting forever.
                serviceAchievements.DownloadLeaderboard(dailyLeaderboardName, offset: -1, global: true,
                    count: dataRowCount
                    , (request, entryList, totalEntries) =>
                    {
                        boardData[(int) LeaderboardType.DailyGlobal].entries.Clear();
                        if (entryList != null)
                            boardData[(int) LeaderboardType.DailyGlobal].entries.AddRange(entryList);
                        boardData[(int) LeaderboardType.DailyGlobal].entriesReceived = true;
                    });

                serviceAchievements.DownloadLeaderboard(dailyLeaderboardName, offset: -1, global: false,
                    count: dataRowCount
                    , (request, entryList, totalEntries) =>
                    {
                        boardData[(int) LeaderboardType.DailyFriends].entries.Clear();
                        if (entryList != null)
                            boardData[(int) LeaderboardType.DailyFriends].entries.AddRange(entryList);
                        boardData[(int) LeaderboardType.DailyFriends].entriesReceived = true;
                    });

                serviceAchievements.DownloadLeaderboard(weeklyLeaderboardName, offset: -1, global: true,
                    count: dataRowCount,
                    (request, entryList, totalEntries) =>
                    {
                        boardData[(int) LeaderboardType.WeeklyGlobal].entries.Clear();
                        if (entryList != null)
                            boardData[(int) LeaderboardType.WeeklyGlobal].entries.AddRange(entryList);
                        boardData[(int) LeaderboardType.WeeklyGlobal].entriesReceived = true;
                    });

                serviceAchievements.DownloadLeaderboard(weeklyLeaderboardName, offset: -1, global: false,
                    count: dataRowCount
                    , (request, entryList, totalEntries) =>
                    {
                        boardData[(int) LeaderboardType.WeeklyFriends].entries.Clear();
                        if (entryList != null)
                            boardData[(int) LeaderboardType.WeeklyFriends].entries.AddRange(entryList);
                        boardData[(int) LeaderboardType.WeeklyFriends].entriesReceived = true;
                    });
            }


            // Each load starts on the daily global board, which also resets both filter flags.
            SetActiveLeaderboard(LeaderboardType.DailyGlobal);

            if (animator != null)
            {
                animator.Play("Opening", -1, 0f);
            }

            StartCoroutine(Util.DelaySelect(dailyButton.gameObject));
        }

        private void RemoveData(Transform board)
        {
            // Destroy takes effect at the end of the frame, so childCount does not shrink inside
            // this loop and each child is visited.
            for (int i = 0; i < board.childCount; i++)
            {
                Destroy(board.GetChild(i).gameObject);
            }
        }

        private void Update()
        {
            // Callbacks only set flags, so polling here builds the active board within a frame of
            // its data arriving. Once a board is built the call returns at once.
            CheckAndInitializeLeaderboard(activeLeaderboard);
        }

        private void UpdateActiveLeaderboard()
        {
            if (_isDaily)
            {
                if (_isGlobal)
                    SetActiveLeaderboard(LeaderboardType.DailyGlobal);
                else
                    SetActiveLeaderboard(LeaderboardType.DailyFriends);
            }
            else
            {
                if (_isGlobal)
                    SetActiveLeaderboard(LeaderboardType.WeeklyGlobal);
                else
                    SetActiveLeaderboard(LeaderboardType.WeeklyFriends);
            }
        }

        /// <summary>
        /// Writes the backing fields directly rather than the properties, so their setters do not
        /// call back into this method. Only the matching panel stays active.
        /// </summary>
        private void SetActiveLeaderboard(LeaderboardType leaderboardType)
        {
            _isDaily = leaderboardType == LeaderboardType.DailyGlobal || leaderboardType == LeaderboardType.DailyFriends;
            _isGlobal = leaderboardType == LeaderboardType.DailyGlobal ||
                        leaderboardType == LeaderboardType.WeeklyGlobal;

            for (int i = 0; i < boardData.Length; i++)
            {
                boardData[i].boardParent.gameObject.SetActive((int) leaderboardType == i);
            }

            activeLeaderboard = leaderboardType;
            CheckAndInitializeLeaderboard(leaderboardType);
            UpdateFilterButtonsAndSubtitle();
        }


        private void CheckAndInitializeLeaderboard(LeaderboardType leaderboardType)
        {
            var currentData = boardData[(int) leaderboardType];
            // Stops unless the board is still unbuilt and both the player score and the entries
            // have arrived. The player score itself may still be null.
            if (currentData.initialized ||
                !currentData.playerScoreReceived ||
                !currentData.entriesReceived) return;

            var boardParent = currentData.boardParent;
            bool isFriendsBoard = leaderboardType == LeaderboardType.DailyFriends ||
                                  leaderboardType == LeaderboardType.WeeklyFriends;
            bool playerAlreadyOnBoard = false;
            // With 100 rows requested but only 40 returned, 40 rows are built and the player-row
            // branch never runs, since i never reaches 99.
            int iterations = Mathf.Min(currentData.entries.Count, dataRowCount);

            for (int i = 0; i < iterations; i++)
            {
                var entry = currentData.entries[i];
                var go = Instantiate(dataRowPrefab);
                go.transform.SetParent(boardParent, false);
                var rowView = go.GetComponent<UIArenaLeaderboardsDataRow>();

                // if last entry and player is not already in, show player
                if (i == dataRowCount - 1 && !playerAlreadyOnBoard && currentData.playerScore != null)
                {
                    // for a friends leaderboard, the player places in the middle of the leaderboard
                    // so the 99 iteration would be the player, it will be wrong tho
                    // so first we get the index of the player 
                    int position =
                        currentData.entries.FindIndex(e => e.globalRank == currentData.playerScore.rank);
                    // for the friends leaderboard, we need to get the traslated position
                    // because the player is in the middle of the leaderboard
                    int finalPosition = isFriendsBoard ? position + 1 : currentData.playerScore.rank;
                    // On a friends board the shown position is one past the index of the entry
                    // whose global rank matches the player's. If no entry matches, FindIndex gives
                    // -1 and the row shows 0.
                    rowView.SetData(true, finalPosition, currentData.playerScore.username,
                        (int) currentData.playerScore.score);
                }
                else
                {
                    // for a friends leaderboard, instead of using the global rank, 
                    // we need to count the actual position in the leaderboard
                    int position = isFriendsBoard ? i + 1 : entry.globalRank;
                    // The player is recognised by an entry whose global rank equals the player's
                    // rank, not by name or id.
                    bool isPlayer = currentData.playerScore != null &&
                                    entry.globalRank == currentData.playerScore.rank;
                    // Once the player has been seen in any row, the flag stays true and the last
                    // slot keeps its normal entry.
                    playerAlreadyOnBoard |= isPlayer;
                    rowView.SetData(isPlayer, position, entry.username, entry.score);
                }
            }

            // Marks the board as built so later Update calls do not add duplicate rows.
            currentData.initialized = true;
        }

        public void UpdateFilterButtonsAndSubtitle()
        {
            
            // Button images are set at the end of the frame by a coroutine, after the rest of this
            // method has run.
            StartCoroutine(SetOnButtonStatusImages());

            string key = "";
            if (_isGlobal)
            {
                // Picks one of four subtitle keys set in the inspector from the two filter flags.
                key = _isDaily ? localizationKeyDailyGlobal : localizationKeyWeeklyGlobal;
            }
            else
            {
                key = _isDaily ? localizationKeyDailyFriends : localizationKeyWeeklyFriends;
            }

            subtitleText.SetLocalizableText(key);


        }

        private IEnumerator SetOnButtonStatusImages()
        {
            // The null-conditional calls let any of the four buttons be left unassigned.
            yield return new WaitForEndOfFrame();
            globalButton?.SetButtonImages(_isGlobal);
            friendsButton?.SetButtonImages(!_isGlobal);
            dailyButton?.SetButtonImages(_isDaily);
            weeklyButton?.SetButtonImages(!_isDaily);
        }

        public void ToggleDailyWeekly()
        {
            // Goes through the property, so toggling also switches the visible board and refreshes
            // its panel, subtitle and buttons.
            isDaily = !isDaily;
        }
    }
}
