namespace pan
{
    //helper of the platform layer for the game side: puts the platform's locks and pauses back
    // when the user changes, and notes when the game's InputManager is gone (its locks no longer apply)

    public class PlatformHelper
    {
        public static readonly PlatformHelper instance = new PlatformHelper();

        static bool inputManagerDestroyed;

        public static bool InputManagerDestroyed
        {
            get { return inputManagerDestroyed && !InputManager.Instance; }
        }

        internal static void FlagInputManagerDestruction()
        {
            inputManagerDestroyed = true;
        }

        internal void ResetStuff()
        {
            PlatformManager.Pause_SetUserLogoff(false);
            PlatformManager.Pause_SetPauseByCommand(false);
            PlatformManager.Pause_SetPauseByDeviceDisconnected(false);
            PlatformManager.SetTimeScale(1);
            if (PlatformManager.instance != null)
            {
                PlatformManager.FlagUserOrGamepadLock(false);
            }
        }
    }
}
