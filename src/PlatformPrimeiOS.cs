using UnityEngine;
using UnityEngine.Events;

namespace pan
{
    //this is an intermediary class, holding platform specific methods,
    // such as achievements, login and others online utilities like voice chat

    public class PlatformPrimeiOS : PlatformBase
    {
    }
}
