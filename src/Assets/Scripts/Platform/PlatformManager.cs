using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using InControl;
using pan;
using System;

namespace pan
{
    //this is an intermediary class, holding platform specific methods,
    // such as achievements, login and others online utilities like voice chat

    public class PlatformManager : MonoBehaviour
    {
        public bool guestUsersAllowed;

        public enum InputModes
        {
            Gamepad,
            Keyboard,
            Touch
        }

        public GameObject InControl;
        bool masterLockDownWasCalled = false;
        static bool master_lockdown = false;
        public static string SAVE_NAME = "SaveData_";
        public static bool DRAW_GIZMOS = false;
        static bool lockUserOrGamepad = false;
        static bool hcIsOnLoadingScreen = false;
        public static float desiredTimeScale = 1f;
        float timeScaleBeforeLockdown = 1f;
        Action keyboardCompleteCall;

        public static PlatformManager instance;
        public StatData[] statsData;
        private InputModes inputMode;
        List<PM_Order> currentOrders = new();
        internal int numberOfSaveGames = 6;
        private bool wasOnLockdown;
        static PlatformBase currentPlatform;

        bool platformInitialized = false;





        internal bool saveStatsFlag;
        float saveStatTimner = 0;

        private bool updatingPlayerData;
        private static bool pauseUserLogoff = false;
        private static bool pauseCommand = false;
        private static bool pauseDeviceOff = false;



        internal int saveError = 0;
        public static bool IS_SAVEABLE = true;

        public static bool MASTER_LOCKDOWN()
        {
            return master_lockdown;
        }

        #region Keyboard call stuff
        internal static void CallKeyboard(string text, Action completeCall)
        {
            instance.keyboardCompleteCall = completeCall;
            currentPlatform.CallKeyboard(text);
        }

        internal static void KeyboardFinished()
        {
            if (instance.keyboardCompleteCall != null)
            {
                instance.keyboardCompleteCall.Invoke();
            }
        }

        public static string GetLastKeyboardText()
        {
            return currentPlatform.lastKeyboardEnteredText;
        }
        #endregion



        public static bool IsDevelopmentBuild()
        {
#if UNITY_EDITOR
            return true;
#endif
            return Debug.isDebugBuild;
        }

        internal static void AccountPickerCall()
        {
            LogOut();
            Debug.Log("account pick thing");
            currentPlatform.AccountPickerCall();
        }

        public static PlatformManager Instance
        {
            get
            {
                return instance;
            }
        }

        internal static void Vibrate(int m_Player, float leftMotor, float rightMotor)
        {
            currentPlatform.Vibrate(m_Player, leftMotor, rightMotor);
        }

        internal static bool AllowTempResources()
        {
            return Application.isEditor;
        }



        internal static string[] GetAllFilenames()
        {
            string[] a = new string[instance.numberOfSaveGames];
            for (int i = 0; i < instance.numberOfSaveGames; i++)
            {
                a[i] = SAVE_NAME + i;
            }
            return a;
        }

        internal bool IsNotReadyToStart()
        {
            bool a = PlatformIsReady() && UserIsLogged();

            Debug.LogError("verificar se todos os arquivos necessarios foram carregados");
            return !a;
        }

        public static void SetMasterLockdown(bool b)
        {
            master_lockdown = b;
            instance.masterLockDownWasCalled = true;
            instance.UpdateMasterLock();
        }

        internal static void FlagUserOrGamepadLock(bool v)
        {
            lockUserOrGamepad = v;
            instance.UpdateMasterLock();
        }

        void UpdateMasterLock()
        {
            bool masterOrUserLocks = master_lockdown || lockUserOrGamepad;
            if (masterOrUserLocks != wasOnLockdown) //changed state
            {
                Debug.Log("Masterlock state changed");
                wasOnLockdown = masterOrUserLocks;
                if (masterOrUserLocks) // ON
                {
                    Debug.Log("Requesting Lockdown.");
                    timeScaleBeforeLockdown = Time.timeScale;
                    Time.timeScale = 0;
                    AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Pause);
                    if (InputManager.Instance) InputManager.LockControls(true);

                }
                else // OFF
                {
                    Debug.Log("Releasing Lockdown.");
                    AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Pause);
                    Time.timeScale = timeScaleBeforeLockdown;
                    if (InputManager.Instance) InputManager.LockControls(false);
                    Debug.Log("About to Select the Top Screen.");
                    ScreensManager.SelectTopScreen();
                    Debug.Log("Reached the end of releasing lockdown if.");
                }


            }
        }

        internal static bool IsKeyboardAvailable()
        {
            return true;
        }



        internal static bool IsInputKeyboard()
        {
            return instance.inputMode == InputModes.Keyboard;
        }

        internal static bool IsInputTouch()
        {
            return instance.inputMode == InputModes.Touch;
        }

        internal static bool IsInputGamepad()
        {
            return instance.inputMode == InputModes.Gamepad;
        }

        internal static void SetCurrentInputAs(InputModes newInputMode)
        {
            instance.inputMode = newInputMode;
        }

        void Awake()
        {
            if (instance != null)
            {
                enabled = false;
                Destroy(this);
                gameObject.SetActive(false);
                return;
            }

            DontDestroyOnLoad(gameObject);

            instance = this;

            if (currentPlatform == null)
            {
                currentPlatform = new PlatformSteam();
                SetCurrentInputAs(InputModes.Gamepad);

                if (currentPlatform == null)
                {
                    currentPlatform = new PlatformNoSave();
                    SetCurrentInputAs(InputModes.Gamepad);
                }

                currentPlatform.Initialize();

                if (IsConsole())
                {
                    SetVsyncBasedOnDevice();
                }
            }

            
        }

        internal static void ConfigLoaded()
        {
            currentPlatform.ConfigLoaded();
        }

        public static bool IsButtonsConfirmAndCancelSwapped()
        {
#if UNITY_PS4
            return UnityEngine.PS4.Utility.swapButtonAssignment;
#elif UNITY_SWITCH
            return true;
#elif UNITY_XBOXONE
            return false;
#elif UNITY_SERHCR
            return currentPlatform.IsButtonsConfirmAndCancelSwapped();
#endif
            return false;
        }

        public static bool IsConsole()
        {
#if UNITY_PS4 || UNITY_SWITCH || UNITY_XBOXONE || UNITY_SERHCR
            return true;
#else
            return false;
#endif
        }

        internal static void FlagSceneAsLoaded()
        {
        }

        internal static bool PlatformIsAllowedToShowQuitOption()
        {
#if UNITY_XBOXONE || UNITY_PS4 || UNITY_SWITCH
            return false;
#else
            return true;
#endif
        }

        void Start()
        {
            Cursor.lockState = CursorLockMode.Confined;
        }

        void Update()
        {
            if (!currentPlatform.PlatformIsReady())
            {
                currentPlatform.CheckForPlatformInitialization();
            }
            else
            {
                if (!platformInitialized)
                {
                    PostPlatformInitializationSetup();
                }
                currentPlatform.Update();
            }

            UpdateOrders();

            if (updatingPlayerData)
            {
                UpdateLoadOfPlayerData();
            }

            UpdatePauseLocks();

            if (saveStatsFlag)
            {
                saveStatTimner -= Time.unscaledDeltaTime;
                if (saveStatTimner < 0)
                {
                    saveStatTimner = 1;
                    saveStatsFlag = false;
                    foreach (StatData sd in instance.statsData)
                    {
                        currentPlatform.UpdateStat(sd);
                    }
                }
            }
        }


        private void PostPlatformInitializationSetup()
        {
            platformInitialized = true;
        }

        internal static void RequestLogin()
        {
            currentPlatform.RequestLogin();
        }

        public static void SetHCLoadingVar(bool newState)
        {
            hcIsOnLoadingScreen = newState;
            Debug.Log("novo estado: " + newState);
        }

        internal static bool IsGameLoading()
        {
            return hcIsOnLoadingScreen;
        }

        internal static void UnlockAchievement(string v, float progress = 100)
        {
            currentPlatform.SetAchievement(v, progress);
        }

        internal static void SetAchievementStat(string achievementID, int valueToAdd = 100)
        {
            foreach (StatData sd in instance.statsData)
            {
                if (sd.steamAchievementID == achievementID)
                {
                    sd.UpdateStat(valueToAdd);
                    instance.saveStatsFlag = true;
                }
            }
        }

        public static void SetStat(string statID, int quantityToAdd)
        {
            foreach (StatData sd in instance.statsData)
            {
                if (statID == sd.id)
                {
                    sd.UpdateStat(quantityToAdd);
                    instance.saveStatsFlag = true;
                }
            }
        }

        void UpdateLoadOfPlayerData()
        {
            if (
                MultifilesLoaded(instance.numberOfSaveGames)
                && PlayerPrefs.Loaded()
            )
            {
                instance.PostUserFileLoadInitialization();
                updatingPlayerData = false;
                Debug.Log("----====files loaded ok====----");
                LocalizationManager.Instance.LoadLaguageFromSavedOptions();
            }
        }

        internal static void SetAchievement(string v1, float v2 = 100)
        {
            currentPlatform.SetAchievement(v1 ?? "", v2);
        }

        public void PostUserFileLoadInitialization()
        {
        }

        internal void RegisterUser(UserData newLoggedUser)
        {
            updatingPlayerData = true;
            currentPlatform.LoadAllPlayerData();

            PlayerPrefs.LoadData();
        }

        internal static void ClearPlayerData()
        {
            ClearSaveFileList();
            currentPlatform.LogoutUser();
        }

        internal static void TryToLogDefaultUser()
        {
            currentPlatform.TryToLogDefaultUser();
        }

        internal static void LogOut()
        {
            currentPlatform.LogoutUser();
        }

        internal static void ClearSaveFileList()
        {
            currentPlatform.saveFiles.Clear();
        }


        public static string GetSaveNameFix(string fileName)
        {
            fileName = SAVE_NAME + fileName;
            if (currentPlatform != null && currentPlatform.UsesPlayerIdAsSavePrefix())
            {
                fileName = currentPlatform.currentUser.userID + fileName;
            }

            fileName = fileName.Replace(":", "-");
            return fileName;
        }

        internal static void WriteGameSave(string fileName, string m_SaveFormat)
        {
            fileName = GetSaveNameFix(fileName);
            WriteSave(fileName, m_SaveFormat);
        }

        internal static void WriteGameSave(string fileName, string m_SaveFormat, Action completeCall)
        {
            fileName = GetSaveNameFix(fileName);
            WriteSave(fileName, m_SaveFormat, completeCall);
        }

        internal static void WriteSave(string fileName, string m_SaveFormat, Action completeCall)
        {
            AddOrder(PM_Order.OrderType.Save, fileName, m_SaveFormat, completeCall);
        }

        internal static void WriteSave(string fileName, string m_SaveFormat)
        {
            AddOrder(PM_Order.OrderType.Save, fileName, m_SaveFormat, null);
        }

        static void WriteSaveOrder(string fileName, string m_SaveFormat, Action completeCall)
        {
#if UNITY_PS4
        PlatformPS4.UpdatePlayerData(m_SaveFormat, completeCall);
#elif UNITY_XBOXONE
        PlatformXboxOne.SaveLocalGameFile(fileName,m_SaveFormat,completeCall);
#elif UNITY_SWITCH
        PlatformSwitch.WriteToSaveFile(fileName,m_SaveFormat, completeCall);
#endif
        }

        internal static void DeleteSaveGame(string fileName)
        {
            fileName = GetSaveNameFix(fileName);
            DeleteSave(fileName);
        }

        internal static void DeleteSave(string fileName)
        {
            if (Application.isEditor)
            {
                PlatformBase.DeleteSAveEditorVersion(fileName);
                return;
            }


            AddOrder(PM_Order.OrderType.Delete, fileName);
        }

        public static void LoadGameFile(string fileName)
        {
            fileName = GetSaveNameFix(fileName);
            LoadFile(fileName);
        }

        public static void LoadGameFile(string fileName, Action completeAction)
        {
            fileName = GetSaveNameFix(fileName);
            LoadFile(fileName, completeAction);
        }

        public static void LoadGameFile(string fileName, Action<PM_Order> completeAction)
        {
            fileName = GetSaveNameFix(fileName);
            AddOrder(PM_Order.OrderType.Load, fileName, completeAction);
        }

        public static void LoadFile(string fileName, Action completeAction)
        {
            AddOrder(PM_Order.OrderType.Load, fileName, completeAction);
        }

        public static void LoadFile(string fileName, Action<PM_Order> completeAction)
        {
            AddOrder(PM_Order.OrderType.Load, fileName, completeAction);
        }

        public static void LoadFile(string fileName)
        {
            AddOrder(PM_Order.OrderType.Load, fileName);
        }

        private static void AddOrder(PM_Order.OrderType orderType, string paramString, object paramObject, Action completeCall)
        {
            var newOrder = new PM_Order(orderType, paramString, paramObject, completeCall);
            foreach (var order in instance.currentOrders)
            {
                if (order.EqualsTo(newOrder))
                    return;
            }
            AddOrder(newOrder);
        }

        private static void AddOrder(PM_Order.OrderType orderType, string paramString, Action completeCall)
        {
            AddOrder(new PM_Order(orderType, paramString, completeCall));
        }

        private static void AddOrder(PM_Order.OrderType orderType, string paramString, Action<PM_Order> completeCall)
        {
            AddOrder(new PM_Order(orderType, paramString, completeCall));
        }

        private static void AddOrder(PM_Order.OrderType orderType, string paramString)
        {
            AddOrder(new PM_Order(orderType, paramString));
        }

        private static void AddOrder(PM_Order newOrder)
        {
            var orderType = newOrder.orderType;
            instance.currentOrders.Add(newOrder);
        }



        public static bool GameFileIsLoaded(string fileName)
        {
            fileName = GetSaveNameFix(fileName);
            return !currentPlatform.FileIsNotLoaded(fileName);
        }

        public static bool FileIsLoaded(string fileName)
        {
            return !currentPlatform.FileIsNotLoaded(fileName);
        }

        internal static string GetLoadFile(string fileName)
        {
            return currentPlatform.GetLoadFile(fileName);
        }

        internal static bool MultiGameFilesLoaded(int numFiles)
        {
            if (currentPlatform.saveFiles.Count < numFiles)
            {
                return false;
            }

            var count = 0;
            for (int i = 0; i < numFiles; i++)
            {
                var fileName = GetSaveNameFix("") + i;
                if (!currentPlatform.FileIsNotLoaded(fileName))
                    count++;
            }

            return count >= numFiles;
        }

        internal static bool MultifilesLoaded(int numFiles)
        {
            if (currentPlatform.saveFiles.Count < numFiles)
            {
                return false;
            }

            var count = 0;
            for (int i = 0; i < numFiles; i++)
            {
                var fileName = GetSaveNameFix("") + i;
                if (!currentPlatform.FileIsNotLoaded(fileName))
                    count++;
            }

            return count >= numFiles;
        }

        internal static void ClearSaveGameData(string fileName)
        {
            fileName = GetSaveNameFix(fileName);
            ClearSaveData(fileName);
        }

        internal static void ClearSaveData(string fileName)
        {
            currentPlatform.ClearSaveData(fileName);
        }

        void UpdateOrders()
        {
            if (currentOrders.Count > 0)
            {
                if (!currentOrders[0].Initiated())
                {
                    currentOrders[0].Init(currentPlatform);
                }
                else
                {
                    currentOrders[0].Update();
                    if (currentOrders[0].IsComplete())
                    {
                        currentOrders.RemoveAt(0);
                    }
                }
            }
        }

        internal static void FlagCompletedAchievements(int count)
        {
            Debug.Log("This method was made to unlock the platinum throphy");
        }

        internal static bool UserIsLogged()
        {
            return currentPlatform.UserIsLogged();
        }

        internal static bool PlatformIsReady()
        {
            if (currentPlatform == null)
            {
                return false;
            }
            return currentPlatform.PlatformIsReady();
        }

        public bool IsRequestingLogin()
        {
            return currentPlatform.isRequestingLogin;
        }

        internal static bool IsLoadingPlayerData()
        {
            var a = instance.updatingPlayerData;
            return instance.updatingPlayerData;
        }

        internal static string GetUsername()
        {
            if (currentPlatform.currentUser != null)
            {
                return currentPlatform.currentUser.userName;
            }
            return "Null";
        }

        internal static string GetUserID()
        {
            if (currentPlatform.currentUser != null)
            {
                return currentPlatform.currentUser.userID;
            }
            return "";
        }

        internal static int GetSystemLanguage()
        {
            return currentPlatform.GetSystemLanguage();
        }

        internal static bool TryingToLogUser()
        {
            return currentPlatform.tryingToLogUser;
        }

        public static void SetTimeScale(float value)
        {
            desiredTimeScale = value;
        }

        #region Guest Users and Pause-related



        public static void Pause_SetUserLogoff()
        {
            pauseUserLogoff = true;
        }

        public static void Pause_SetUserLogoff(bool p)
        {
            pauseUserLogoff = p;
        }

        public static void Pause_SetPauseByCommand(bool command)
        {
            pauseCommand = command;
        }

        public static void Pause_SetPauseByDeviceDisconnected(bool p)
        {
            pauseDeviceOff = p;
        }

        public static void ANewLevelAppears()
        {
            SetTimeScale(1);
        }
        void UpdatePauseLocks()
        {
        }
        #endregion

        internal static void MarkAsNoSavePossible()
        {
            IS_SAVEABLE = false;
        }

        internal static void MarkAsSavePossible()
        {
            IS_SAVEABLE = true;
        }

        internal void SetFullscreenByIndex(bool v)
        {
            Screen.fullScreen = v;
        }

        internal static void SetVsyncBasedOnDevice()
        {
            QualitySettings.vSyncCount = 1;
        }

        internal static void FlagSaveError(bool isOutOfSpaceError = false)
        {
            if (isOutOfSpaceError)
            {
                instance.saveError = 1;
            }
            else
            {
                instance.saveError = 2;
            }

        }
        public static void SaveRetryAnswer(bool willTryAgain = true)
        {
            instance.saveError = 0;
            currentPlatform.FlagSaveRetry(willTryAgain);
        }

        internal static int IsThereSaveError()
        {
            return instance.saveError;
        }

        internal static bool GuestUsersAllowed()
        {
            return instance.guestUsersAllowed;
        }
    }



}
