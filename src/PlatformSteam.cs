/*
 * Steam implementation of PlatformBase: user login, achievements, stats and overlay pausing.
 * PlatformManager polls `PlatformIsReady` each frame, and once Steam is up this poll also logs the
 * user in and registers the Steam callbacks. Stats go out through `UpdateStat` and are read back
 * into the shared `StatData` array when Steam reports them. Opening the overlay drives
 * PlatformManager's master lockdown.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using pan;

namespace pan
{
    //this is an intermediary class, holding platform specific methods,
    // such as achievements, login and others online utilities like voice chat

    public class PlatformSteam : PlatformBase
    {
        /// <summary>
        /// Built from the app ID once Steam is ready; used to ignore stat callbacks that belong to
        /// another game ID.
        /// </summary>
        CGameID m_GameID;
        /// <summary>
        /// Once set by the account-picker coroutine, `PlatformIsReady` stops logging the default
        /// user in automatically; nothing in this class clears it.
        /// </summary>
        bool testingLoggingOutStuff = false;
        bool steamOverlayActivated = false;
        bool generalSteamCallbacksActivated = false;
        bool m_bRequestedStats = false;
        /// <summary>
        /// The Steam callback objects are kept in fields, so they stay alive for as long as this
        /// platform object does.
        /// </summary>
        protected Steamworks.Callback<GameOverlayActivated_t> m_GameOverlayActivated;

        bool statChanged;
        bool changedAchievement = false;
        protected Steamworks.Callback<UserAchievementStored_t> m_UserAchievementStored;
        protected Steamworks.Callback<UserStatsReceived_t> m_UserStatsReceived;
        protected Steamworks.Callback<UserStatsStored_t> m_UserStatsStored;


        public override void Initialize()
        {
            TryToLogDefaultUser();
        }

        /// <summary>
        /// Returns without logging anyone in while Steam is not initialised. Because
        /// `PlatformIsReady` calls this again on every poll until a user is logged, the login
        /// happens as soon as Steam comes up.
        /// </summary>
        public override void TryToLogDefaultUser()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            var currentSteamName = SteamFriends.GetPersonaName();
            // The Steam ID is turned into its string form by concatenating it with an empty
            // string.
            var currentId = "" + SteamUser.GetSteamID();
            LogUser(currentSteamName, currentId);
        }

        /// <summary>
        /// Empties the file rather than removing it. The callback is skipped in the editor, where
        /// `PlatformManager.DeleteSave` handles deletion itself and queues no order. Outside the
        /// editor the queued order always supplies a non-null callback, because `PM_Order.Init`
        /// adds `FlagAsCompleted`.
        /// </summary>
        internal override void deleteSave(string fileName, System.Action completeCall = null)
        {
            var filePath = Path.Combine(Application.persistentDataPath, fileName);
            if (File.Exists(filePath))
            {
                File.WriteAllText(filePath, string.Empty);
            }
            if (!Application.isEditor)
            {
                completeCall();
            }

        }

        internal override bool PlatformIsReady()
        {
            m_platformIsReady = SteamManager.Initialized;
            if (!UserIsLogged() && m_platformIsReady && !testingLoggingOutStuff)
            {
                TryToLogDefaultUser();
            }

            // These guards make callback registration happen once, even though this method runs
            // every frame.
            if (m_platformIsReady && !generalSteamCallbacksActivated)
            {
                m_GameID = new CGameID(SteamUtils.GetAppID());
                m_UserStatsReceived = Steamworks.Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
                m_UserStatsStored = Steamworks.Callback<UserStatsStored_t>.Create(OnUserStatsStored);
                m_UserAchievementStored = Steamworks.Callback<UserAchievementStored_t>.Create(OnAchievementStored);
                generalSteamCallbacksActivated = true;
            }

            if (m_platformIsReady && !steamOverlayActivated)
            {
                m_GameOverlayActivated = Steamworks.Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
                steamOverlayActivated = true;
            }


            return m_platformIsReady;
        }

        private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
        {
            if (Application.isEditor) return;
            var v = pCallback.m_bActive != 0;
            // Pauses the whole game while the overlay is open and releases it when the overlay
            // closes. The editor is ignored above.
            ChangeMasterLockdown(v);
            if (pCallback.m_bActive != 0)
            {
                Debug.Log("Steam Overlay has been activated");
            }
            else
            {
                Debug.Log("Steam Overlay has been closed");
            }
        }

        public void ChangeMasterLockdown(bool newState)
        {
            PlatformManager.SetMasterLockdown(newState);
        }

        public override void AccountPickerCall()
        {
            // The coroutine runs on the PlatformManager instance, which hosts it on this plain
            // platform object's behalf.
            PlatformManager.instance.StartCoroutine(ViajadaDaPorra());
        }

        public IEnumerator ViajadaDaPorra()
        {
            testingLoggingOutStuff = true;
            LogoutUser();
            currentUser = null;

            // Counts unscaled time, so the wait lasts about four real seconds even while time
            // scale is 0.
            for (float i = 0; i < 4; i += Time.unscaledDeltaTime)
            {
                yield return null;
            }

            TryToLogDefaultUser();
        }

        public override void Update()
        {
            base.Update();
        }



        /// <summary>
        /// The progress amount is ignored; the achievement is always set as fully unlocked.
        /// </summary>
        public override void SetAchievement(string achievementID, float amount)
        {
            SteamUserStats.SetAchievement(achievementID);
            statChanged = true;
            changedAchievement = true;
        }

        internal override void GetUnlockedTrophies()
        {
            base.GetUnlockedTrophies();
            Debug.Log("aqui flagramos " + unlockedAchievementsList.Count + " achievements destravados");

            PlatformManager.FlagCompletedAchievements(unlockedAchievementsList.Count);
        }



        /// <summary>
        /// Sends the absolute running total, not a delta. For example, a `StatData` at 250 sets the
        /// Steam stat to 250.
        /// </summary>
        public override void UpdateStat(StatData sd)
        {
            var statID = sd.steamStatID;
            var value = sd.currentQuantity;
            SteamUserStats.SetStat(statID, value);
            statChanged = true;
        }

        private void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            // A zero maximum progress marks a full unlock rather than a progress notice.
            if (pCallback.m_nMaxProgress == 0)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }

        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - some failed to validate");
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }

        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if ((ulong)m_GameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    foreach (StatData sd in PlatformManager.instance.statsData)
                    {
                        // Writes straight into each `StatData` field, replacing local counts with
                        // Steam's values. If a local 300 is read back as 280, the next increment
                        // starts from 280.
                        SteamUserStats.GetStat(sd.steamStatID, out sd.currentQuantity);
                    }
                }
            }
        }
    }
}
