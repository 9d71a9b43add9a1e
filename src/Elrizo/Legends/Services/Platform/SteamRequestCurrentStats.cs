/*
 * Requests the current user's Steam stats, optionally after a delay, and reports whether the
 * matching stats arrived. With a positive delay the constructor skips Init, and Update counts down
 * unscaled frame time until the delay reaches zero.
 */
using System;
using UnityEngine;

using Steamworks;
namespace Elrizo.Legends.Services.Platform {
    public class SteamRequestCurrentStats : SteamRequest {

        Callback<UserStatsReceived_t> userStatsReceivedCallback;
        float wait;
        bool inited;

        public SteamRequestCurrentStats(int id, ServiceType srv, string tag, float delay, Action<IRequest> f) : base(id, srv, tag, f) {
            wait = delay;

            if (IsReady() && wait <= 0.0f) {
                Init();
            }
        }

        void Init() {
            if (!inited) {
                if (SteamUserStats.RequestCurrentStats()) {
                    userStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
                } else {
                    UpdateStatusInternal(RequestError.KREQ_ERR_ACH_NOT_AUTHENTICATED);
                }
                // Set even when RequestCurrentStats fails, so Init runs at most once and Update
                // stops counting down.
                inited = true;
            }
        }

        public override void Update() {
            base.Update();
            if (!inited) {
                wait -= Time.unscaledDeltaTime;
                if (wait <= 0.0f) {
                    Init();
                }
            }
        }

        void OnUserStatsReceived(UserStatsReceived_t pCallback) {
            // The Callback receives every UserStatsReceived_t broadcast, so only a result for this
            // user and this app counts as success. Any other arrival reports a load error.
            if (pCallback.m_eResult == EResult.k_EResultOK && pCallback.m_steamIDUser == SteamUser.GetSteamID() && pCallback.m_nGameID == SteamUtils.GetAppID().m_AppId) {
                UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
            } else {
                UpdateStatusInternal(RequestError.KREQ_ERR_ACH_LOAD);
            }
        }

        public override void Dispose() {
            base.Dispose();
            if (userStatsReceivedCallback != null) {
                userStatsReceivedCallback.Dispose();
                userStatsReceivedCallback = null;
            }
        }
    }
}
