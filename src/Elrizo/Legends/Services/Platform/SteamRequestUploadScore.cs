/*
 * Uploads one score with three detail values to a Steam leaderboard in two asynchronous steps:
 * find or create the board, then upload. Every failure reports the same send error. The details
 * array holds context, startDate and date in that order, matching how the download request reads
 * them back.
 */
using System;

using Steamworks;

namespace Elrizo.Legends.Services.Platform {
    public class SteamRequestUploadScore : SteamRequest {

        CallResult<LeaderboardFindResult_t> findOrCreateLeaderboardCallResult;
        CallResult<LeaderboardScoreUploaded_t> leaderboardScoreUploadedResult;

        int score;
        int[] details;
        public SteamRequestUploadScore(int id, ServiceType srv, string tag, string leaderboardId, int score, int context, int startDate, int date, Action<IRequest> f) : base(id, srv, tag, f) {

            this.score = score;
            this.details = new int[] { context, startDate, date };

            if(IsReady()) {
                // These sort and display settings only take effect if Steam has to create the
                // board.
                ELeaderboardSortMethod lbSortMethod = ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending;
                ELeaderboardDisplayType lbDisplayType = ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric;
                SteamAPICall_t hSteamApiCall = SteamUserStats.FindOrCreateLeaderboard(leaderboardId, lbSortMethod, lbDisplayType);
                if (hSteamApiCall != SteamAPICall_t.Invalid) {
                    findOrCreateLeaderboardCallResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
                    findOrCreateLeaderboardCallResult.Set(hSteamApiCall);
                } else {
                    UpdateStatusInternal(RequestError.KREQ_ERR_LB_SCORE_SEND_ERROR);
                }
            }
        }

        void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
            if(bIOFailure || pCallback.m_bLeaderboardFound != 1) {
                UpdateStatusInternal(RequestError.KREQ_ERR_LB_SCORE_SEND_ERROR);
                return;
            }

            SteamLeaderboard_t hSteamLeaderboard = pCallback.m_hSteamLeaderboard;
            // KeepBest makes Steam keep the player's existing score when it is better under the
            // board's sort order. On a descending board, a lower new score therefore does not
            // replace a higher stored one.
            ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
            // details is always three long here, so count is 3.
            int count = details != null ? details.Length : 0;
            SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(hSteamLeaderboard, eLeaderboardUploadScoreMethod, score, details, count);
            if (hSteamAPICall != SteamAPICall_t.Invalid) {
                leaderboardScoreUploadedResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
                leaderboardScoreUploadedResult.Set(hSteamAPICall);
            } else {
                UpdateStatusInternal(RequestError.KREQ_ERR_LB_SCORE_SEND_ERROR);
            }
        }

        void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
            // m_bSuccess is a byte flag. An IO failure or any value other than 1 reports the send
            // error.
            if(!bIOFailure && pCallback.m_bSuccess == 1) {
                UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
            } else {
                UpdateStatusInternal(RequestError.KREQ_ERR_LB_SCORE_SEND_ERROR);
            }
        }

        /// <summary>
        /// Both CallResults are disposed and nulled, so a second call finds nothing to release.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            if (findOrCreateLeaderboardCallResult != null) {
                findOrCreateLeaderboardCallResult.Dispose();
                findOrCreateLeaderboardCallResult = null;
            }
            if (leaderboardScoreUploadedResult != null) {
                leaderboardScoreUploadedResult.Dispose();
                leaderboardScoreUploadedResult = null;
            }
        }
    }
}
