/*
 * Provides an in-game text console. The output text's parent acts as the console panel and can be
 * shown or hidden. A committed input line becomes a Unity SendMessage call on a chosen target
 * object. Output from any code goes through the static Print, which appends to the live console's
 * text, or falls back to the Unity log when no console has woken.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pan
{
public class Console : MonoBehaviour
{
    public Text consoleText;
    public InputField inputField;

    /// <summary>
    /// Set by the most recent Awake; the static Print relies on it to reach the on-screen console.
    /// </summary>
    public static Console instance;

    public GameObject objectToSendMessageTo;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
    }

    /// <summary>
    /// Visibility is the active state of the output text's parent, and showing the panel also
    /// focuses the input field so typing can start at once.
    /// </summary>
    void ToggleConsoleVisibility()
    {
        bool showConsole = !consoleText.transform.parent.gameObject.activeSelf;
        consoleText.transform.parent.gameObject.SetActive(showConsole);

        if (showConsole)
        {
            FocusOnInputField();
        }            
    }

    void FocusOnInputField()
    {
        // Clearing the selection first makes the next select take effect even when the input field
        // was already the selected object.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inputField.gameObject);
    }

    public void CommitCommand()
    {
        // Commands are ignored while the panel is hidden or the field is empty, and in that case
        // the field is neither cleared nor refocused.
        if (!consoleText.transform.parent.gameObject.activeSelf || inputField.text=="")
            return;

        string originalCommand = inputField.text;
        var inputSplited = inputField.text.Split(' ');
        if (objectToSendMessageTo != null)
        {
            try
            {
                if (inputSplited.Length > 1)
                {
                    // The first word is the method name and the second is its single string
                    // argument; more words are dropped, so "spawn 3 now" calls spawn with "3".
                    objectToSendMessageTo.SendMessage(inputSplited[0], inputSplited[1]);
                }
                else if(inputSplited.Length==1)
                {
                    objectToSendMessageTo.SendMessage(inputSplited[0]);
                }
                else
                    objectToSendMessageTo.SendMessage(originalCommand);
            }
            catch
            {
                print("Message "+ inputSplited[0] +" not recognized, or anything like that");
            }

        }
        else
            print("No object to send message to...");
        // Every command that passes the guard above clears and refocuses the field, whether or not
        // the message was delivered.
        inputField.text = "";
        FocusOnInputField();
    }

    internal static void Print(string v)
    {

		 if(instance==null)
		 {
             Debug.Log("Console: "+ v);
             return;
         }

        instance.print(v);
    }

    public void print(string text)
    {
        // Each entry is put on its own line after whatever text is already shown.
        consoleText.text += "\n" + text;
    }

}
}
