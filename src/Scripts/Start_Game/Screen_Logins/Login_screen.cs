/*
 * Update polls the platform layer to walk the title screen through login states, but only after
 * bootTime has run out and while no lockdown is active. Once the platform is ready, the screen
 * tries to log in a default user. A logged user with a gamepad goes on to load data, and anyone
 * else lands on the press-A screen. Loading is awaited by a coroutine, which then opens the main
 * menu. Logging out clears data and waits on the account picker. ShowSplashPreScreen keeps at most
 * one pre-screen active and remembers it.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class LoginScreen : MonoBehaviour
{
    public GameObject loadingScreen, pressA_Screen, noDataWillBeSavedScreen, changeUserScreen;


    /// <summary>
    /// These constants and the instance ints below all compare against currentState, and their
    /// values 0, 1, 2, 3, 5 and 6 are distinct.
    /// </summary>
    private const int STATE_ON_MAIN_MENU = 3,
 WAIT_FOR_PLAYER_TO_ENTER = 5, WAIT_FOR_ACCOUNT_PICKER = 6;
    /// <summary>
    /// -1 matches none of the state values, so Update acts only after ChangeState sets one.
    /// </summary>
    int currentState = -1;

    bool userWasLogged;
    MainMenu mainMenuScript;

    int STATE_WAITING_SYSTEM = 0,
 STATE_WAITING_USER_INPUT =1,
STATE_WAITING_USER_DATA = 2;

    bool userInputConfirmed;
    /// <summary>
    /// Seconds of unscaled time that Update waits before doing anything; it keeps counting down
    /// during lockdown as well.
    /// </summary>
    public float bootTime = 1;
    
    void Start()
    {
        mainMenuScript = GetComponent<MainMenu>();

        foreach (GameObject g in preSplashScreens)
        {
            g.SetActive(false);
        }

        GetComponent<MainMenu>().StartMainMenuAnimation();

        // Disabling the component stops Update from running until something enables it again.
        enabled = false; 
        
        ShowUsernameText();
    }

    /// <summary>
    /// Despite its name, this hides the username text and only records whether a user is already
    /// logged.
    /// </summary>
    void ShowUsernameText()
    {
        userNameText.gameObject.SetActive(false);
        if(pan.PlatformManager.UserIsLogged() )
        {
            userWasLogged = true;
        }
    }

    void ChangeState(int newState)
    {
        currentState = newState;
    }

    float dirtyTimer = 2;

    void Update()
    {
        if(pan.PlatformManager.MASTER_LOCKDOWN() || bootTime > 0f)
        {
            bootTime -= Time.unscaledDeltaTime;
            return;
        }

        // The change-user screen follows the main menu's selection only while it is the last
        // pre-screen shown.
        if (changeUserScreen == lastScreenShow)
        {
            changeUserScreen.SetActive(mainMenuScript.IsMainMenuSelected());
        }

        if (currentState == STATE_WAITING_SYSTEM)
        {
            // Checking if we're ready to go next
            if (pan.PlatformManager.PlatformIsReady())
            {
                InitWaitForUserInput();
            }
        } 
        else if (currentState == STATE_WAITING_USER_INPUT)
        {
            UpdateWaitingUserInput();
        } 
        else if (currentState == WAIT_FOR_PLAYER_TO_ENTER) 
        {
            // Pressing play without a user requests a login, and a later frame proceeds once the
            // user is logged and a gamepad is connected.
            if (pan.PlatformManager.UserIsLogged() && InputManager.IsGamepadConnected() )
            {
                ProceedWithLoggedPlayerProcedure();
            } else if (PlayButtonWasPressed() && !pan.PlatformManager.UserIsLogged())
            {
                pan.PlatformManager.RequestLogin();
            }
        }
        else if( currentState == WAIT_FOR_ACCOUNT_PICKER)
        {
            if (pan.PlatformManager.UserIsLogged() )
            {
                if (!pan.PlatformManager.instance.IsRequestingLogin())
                {
                    pickerATimer += Time.unscaledTime;
                }
                // A user who was already logged costs one frame here: the flag is consumed and the
                // procedure runs on the next frame.
                if (userWasLogged)
                {
                    userWasLogged = false;
                    return;
                }
                ProceedWithLoggedPlayerProcedure();
                ShowUsernameText();
            } else if (!pan.PlatformManager.UserIsLogged() && (PlayButtonWasPressed() || 
                !pan.PlatformManager.instance.IsRequestingLogin() ) )
            {
                // The picker is reopened when play is pressed or when no login request is pending.
                pan.PlatformManager.AccountPickerCall();
            }
        } 
        else if (currentState == STATE_WAITING_USER_DATA)
        {

        }
        else if (currentState == STATE_ON_MAIN_MENU)
        {
        }
    }

    bool PlayButtonWasPressed()
    {
        if (pan.PlatformManager.IsInputGamepad())
        {
            // A gamepad counts a button only on the frame it is pressed, while Input.anyKey stays
            // true for as long as any key or mouse button is held.
            return InControl.InputManager.ActiveDevice.AnyButtonWasPressed;
        } else if(Input.anyKey)
        {
            return true;
        }
        return false;
    }

    void InitWaitForUserInput()
    {
        ChangeState(STATE_WAITING_USER_INPUT);
        userInputConfirmed = false;
        ShowSplashPreScreen(loadingScreen);

        if( !pan.PlatformManager.UserIsLogged() )
        {
            pan.PlatformManager.TryToLogDefaultUser();
        }
    }

    /// <summary>
    /// Clears the platform state and player data, opens the account picker and switches to the
    /// state that waits for it.
    /// </summary>
    void LogoutAndExitMainMenu()
    {
        mainMenuScript.HideButtonsFromLoginScreen();
        wasOnAccountPicker = true;
        pan.PlatformHelper.instance.ResetStuff();
        pan.PlatformManager.ClearPlayerData();
        ShowUsernameText();
        pan.PlatformManager.AccountPickerCall();
        // Logging out
        Debug.Log("--logging out and clearing player data");

        ChangeState(WAIT_FOR_ACCOUNT_PICKER);
        pickerATimer = 0;
    }

    public TextMeshProUGUI userNameText;

    public GameObject[] preSplashScreens;

    void InitLoadOfUserData()
    {
        ShowUsernameText();
        ShowSplashPreScreen(loadingScreen);
        ChangeState(STATE_WAITING_USER_DATA);

        StartCoroutine(WaitForPlayerData());
    }

    public IEnumerator WaitForPlayerData()
    {
        // Polls once per frame until the platform finishes loading, then enters the main menu.
        while (pan.PlatformManager.IsLoadingPlayerData())
        {
            yield return null;
        }

        EnterOnMainMenu();
    }

    void EnterOnMainMenu()
    {
        ChangeState(STATE_ON_MAIN_MENU);
        // Passing null hides every pre-screen, since no screen object equals null.
        ShowSplashPreScreen(null);
        ShowUsernameText();
        GetComponent<MainMenu>().StartMainMenuAnimation();

    }

    void UpdateWaitingUserInput()
    {
        if( !pan.PlatformManager.TryingToLogUser() )
        {

            // When no login attempt is running, a logged user with a gamepad proceeds and everyone
            // else is sent to the press-A screen.
            if (pan.PlatformManager.UserIsLogged() && InputManager.IsGamepadConnected() )
            {
                ProceedWithLoggedPlayerProcedure();
            }
            else
            {
                EnterPleasePressAMode();
            }

        }
        else
        {
            // While a login attempt is still running, a logged user proceeds without the gamepad
            // check.
            if (pan.PlatformManager.UserIsLogged() )
            {
                ProceedWithLoggedPlayerProcedure();
            }
        }
    }

    float pickerATimer;
    bool wasOnAccountPicker;

    GameObject lastScreenShow;

    void ShowSplashPreScreen(GameObject theOneToShow)
    {
        lastScreenShow = theOneToShow;
        foreach (GameObject g in preSplashScreens)
        {
            g.SetActive(g == theOneToShow);
        }
    }

    void ProceedWithLoggedPlayerProcedure()
    {
        // Because Update calls this every frame, the no-save screen stays up until play is
        // pressed.
        if(!pan.PlatformManager.IS_SAVEABLE)
        {
            Debug.LogError("Entered no-save user");
            ShowSplashPreScreen(noDataWillBeSavedScreen);
            if (PlayButtonWasPressed())
            {
                InitLoadOfUserData();
            }
        } else 
        {
            // Proceed normally
            InitLoadOfUserData();
        }
    }

    void EnterPleasePressAMode()
    {
        ChangeState(WAIT_FOR_PLAYER_TO_ENTER);
        ShowSplashPreScreen(pressA_Screen);
    }
}
