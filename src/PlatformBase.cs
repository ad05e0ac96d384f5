/*
 * Runs a local platform with one default user that is logged as soon as Initialize marks the
 * platform ready, and registered with PlatformManager when one exists. Save text goes through the
 * saveFiles dictionary: WriteSave sets up an entry before writing the file, LoadFile fills the
 * entry from disk, and GetLoadFile returns text only once the entry reports ready. A failed write
 * waits in a single pending slot until FlagSaveRetry either writes it again or just runs its
 * callback. Achievements live only in an in-memory list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace pan
{
    //this is the base of the platform classes (PlatformSteam, PlatformNoSave, PlatformPrime...):
    // a local platform with one default user, whose save files are plain files under Application.persistentDataPath.
    // Platforms override what their service does differently (login, achievements, where saves go).

    public class PlatformBase
    {
        /// <summary>
        /// Null means nobody is logged in; LogUser replaces it and LogoutUser clears it.
        /// </summary>
        public UserData currentUser;
        /// <summary>
        /// Keyed by file name. Entries are created on the first save or load and are never removed
        /// here, since deleteSave and ClearSaveData only clear their data.
        /// </summary>
        public Dictionary<string, SaveDataFormat> saveFiles = new Dictionary<string, SaveDataFormat>();
        public bool isRequestingLogin;
        public bool tryingToLogUser;
        public string lastKeyboardEnteredText = "";

        /// <summary>
        /// CheckForPlatformInitialization runs Initialize only while this is still false.
        /// </summary>
        protected bool m_platformIsReady;
        protected List<string> unlockedAchievementsList = new List<string>();

        const string DEFAULT_USER_NAME = "Player";
        const string DEFAULT_USER_ID = "0";

        // a save that failed, kept until the player answers the retry question (PlatformManager.SaveRetryAnswer)
        string failedSaveFile;
        /// <summary>
        /// Only one failed save is held. A second failure before the player answers overwrites both
        /// the file name and the callback of the first.
        /// </summary>
        Action failedSaveCall;

        #region Start and users
        public virtual void Initialize()
        {
            m_platformIsReady = true;
            TryToLogDefaultUser();
        }

        internal virtual bool PlatformIsReady()
        {
            return m_platformIsReady;
        }

        internal virtual void CheckForPlatformInitialization()
        {
            if (!m_platformIsReady)
            {
                Initialize();
            }
        }

        // nothing waits for the game's config on the plain platform
        internal virtual void ConfigLoaded()
        {
        }

        // the plain platform has no service to poll each frame
        public virtual void Update()
        {
        }

        public virtual void TryToLogDefaultUser()
        {
            // The flag is raised only briefly: LogUser clears it on its first line, because the
            // default login finishes within this call.
            tryingToLogUser = true;
            LogUser(DEFAULT_USER_NAME, DEFAULT_USER_ID);
        }

        // the plain platform has no login dialog: asking for a login logs the default user
        internal virtual void RequestLogin()
        {
            TryToLogDefaultUser();
        }

        public virtual void AccountPickerCall()
        {
            // Logging out first is what makes the re-login count. Without it, LogUser would see
            // the same ID "0" and return early, so PlatformManager would never get the user again.
            LogoutUser();
            TryToLogDefaultUser();
        }

        protected void LogUser(string userName, string userID)
        {
            tryingToLogUser = false;
            // Logging the same ID twice keeps the existing UserData and skips RegisterUser, so
            // repeated default logins register only once.
            if (currentUser != null && currentUser.userID == userID)
            {
                return;
            }

            currentUser = new UserData(userName, userID);
            Debug.Log("User logged: " + userName);
            // With no PlatformManager yet, the user is set here but never registered.
            if (PlatformManager.instance != null)
            {
                PlatformManager.instance.RegisterUser(currentUser);
            }
        }

        internal void LogoutUser()
        {
            currentUser = null;
            tryingToLogUser = false;
        }

        internal bool UserIsLogged()
        {
            return currentUser != null;
        }

        internal virtual bool UsesPlayerIdAsSavePrefix()
        {
            return false;
        }

        internal virtual int GetSystemLanguage()
        {
            // The cast gives the numeric value of Unity's SystemLanguage enum.
            return (int)Application.systemLanguage;
        }
        #endregion

        #region Device
        // the plain platform has no on-screen keyboard: the text given is the text entered
        internal virtual void CallKeyboard(string text)
        {
            // Null becomes "". KeyboardFinished is called before CallKeyboard returns, so the text
            // is ready at once.
            lastKeyboardEnteredText = text ?? "";
            PlatformManager.KeyboardFinished();
        }

        // the plain platform has no rumble
        internal virtual void Vibrate(int player, float leftMotor, float rightMotor)
        {
        }
        #endregion

        #region Achievements and stats
        public virtual void SetAchievement(string achievementID, float amount)
        {
            // The amount is not added up: only a single call with 100 or more unlocks (99.9
            // records nothing), and an ID already in the list is not added twice.
            if (amount >= 100 && !unlockedAchievementsList.Contains(achievementID))
            {
                unlockedAchievementsList.Add(achievementID);
            }
        }

        // the stat's count is kept in the StatData itself; the plain platform has no stats service to send it to
        public virtual void UpdateStat(StatData sd)
        {
        }

        internal virtual void GetUnlockedTrophies()
        {
            if (PlatformManager.instance == null || PlatformManager.instance.statsData == null)
            {
                return;
            }

            foreach (StatData sd in PlatformManager.instance.statsData)
            {
                // A stat unlocks once its count reaches its target, for example 5 of 5, and it is
                // listed under its steamAchievementID.
                if (sd.currentQuantity >= sd.quantityToUnlock && !unlockedAchievementsList.Contains(sd.steamAchievementID))
                {
                    unlockedAchievementsList.Add(sd.steamAchievementID);
                }
            }
        }
        #endregion

        #region Save files
        static string GetFilePath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        internal void LoadAllPlayerData()
        {
            // The slot names are the indices as text: numberOfSaveGames = 3 loads "0", "1" and
            // "2". With no manager, nothing is loaded.
            int count = PlatformManager.instance != null ? PlatformManager.instance.numberOfSaveGames : 0;
            for (int i = 0; i < count; i++)
            {
                PlatformManager.LoadGameFile("" + i);
            }
        }

        protected void SetupSavingData(string fileName, string data)
        {
            // The entry is made on first use, so the indexing that follows, and later in WriteSave
            // and FlagSaveRetry, never meets a missing key.
            if (!saveFiles.ContainsKey(fileName))
            {
                saveFiles.Add(fileName, new SaveDataFormat());
            }
            saveFiles[fileName].SetupSaving(data);
        }

        protected void SetupLoadingData(string fileName)
        {
            if (!saveFiles.ContainsKey(fileName))
            {
                saveFiles.Add(fileName, new SaveDataFormat());
            }
            saveFiles[fileName].SetupLoading();
        }

        public virtual void WriteSave(string fileName, string m_SaveFormat, Action completeCall = null)
        {
            // The entry is set up before the write, so it exists even if the write fails;
            // FlagSaveRetry later looks it up by name.
            SetupSavingData(fileName, m_SaveFormat);
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                // WriteAllText replaces any earlier file. Null text is written as an empty file.
                File.WriteAllText(GetFilePath(fileName), m_SaveFormat ?? "");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Only IO and access errors are caught; any other exception leaves this method.
                // The callback is held back until the retry question is answered.
                Debug.LogError("Could not write " + fileName + ": " + e.Message);
                failedSaveFile = fileName;
                failedSaveCall = completeCall;
                if (PlatformManager.instance != null)
                {
                    PlatformManager.FlagSaveError();
                }
                return;
            }

            // Success is flagged only after the file was actually written.
            saveFiles[fileName].FlagAsSaveSuccessful();
            if (completeCall != null)
            {
                completeCall();
            }
        }

        internal virtual void FlagSaveRetry(bool willTryAgain)
        {
            if (failedSaveFile == null)
            {
                return;
            }

            var fileName = failedSaveFile;
            var completeCall = failedSaveCall;
            // The slot is copied and cleared before the retry, so a retry that fails again can
            // park itself here without being wiped afterwards.
            failedSaveFile = null;
            failedSaveCall = null;

            if (willTryAgain)
            {
                // The retry writes the text held in the entry, not the file on disk.
                WriteSave(fileName, saveFiles[fileName].data, completeCall);
            }
            else if (completeCall != null)
            {
                // Declining still runs the callback, so the caller carries on as if the save had
                // finished.
                completeCall();
            }
        }

        internal virtual void LoadFile(string fileName, Action completeCall = null)
        {
            SetupLoadingData(fileName);
            var filePath = GetFilePath(fileName);
            // A missing file is not an error. After ClearData the entry is still flagged
            // successful, so a slot that was never saved counts as loaded.
            saveFiles[fileName].ClearData();
            if (File.Exists(filePath))
            {
                saveFiles[fileName].data = File.ReadAllText(filePath);
            }
            saveFiles[fileName].FlagAsSaveSuccessful();
            if (completeCall != null)
            {
                completeCall();
            }
        }

        internal virtual void deleteSave(string fileName, Action completeCall = null)
        {
            var filePath = GetFilePath(fileName);
            // A missing file is skipped. The entry stays in saveFiles with its data cleared, and
            // the callback runs in every case.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (saveFiles.ContainsKey(fileName))
            {
                saveFiles[fileName].ClearData();
            }
            if (completeCall != null)
            {
                completeCall();
            }
        }

        /// <summary>
        /// Uses the same path as the runtime saves but leaves saveFiles untouched.
        /// </summary>
        internal static void DeleteSAveEditorVersion(string fileName)
        {
            var filePath = GetFilePath(fileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        internal bool FileIsNotLoaded(string fileName)
        {
            // True both when there is no entry at all and when the entry is not ready.
            return !saveFiles.ContainsKey(fileName) || !saveFiles[fileName].IsReady();
        }

        internal string GetLoadFile(string fileName)
        {
            if (FileIsNotLoaded(fileName))
            {
                return null;
            }
            return saveFiles[fileName].data;
        }

        internal void ClearSaveData(string fileName)
        {
            if (saveFiles.ContainsKey(fileName))
            {
                saveFiles[fileName].ClearData();
            }
        }
        #endregion
    }

    /// <summary>
    /// Plain holder of a user's name and ID; LogUser compares users by userID only.
    /// </summary>
    public class UserData
    {
        public string userName;
        public string userID;

        public UserData(string userName, string userID)
        {
            this.userName = userName;
            this.userID = userID;
        }
    }
}
