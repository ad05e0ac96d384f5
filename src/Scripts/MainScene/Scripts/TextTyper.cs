/*
 * Reveals localized text one visible character at a time, playing a chirp every few characters.
 * TypeText stores the key, looks up the message, swaps colour placeholders for hex values and
 * yields once per step, so callers run it as a coroutine. SnapText shows the full message at once,
 * and UpdateText re-reads the stored key and shows it in full.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class TextTyper : MonoBehaviour
{
    [SerializeField] private AudioClip textChirp;
    [SerializeField] private WaitForSeconds typeInInterval = new WaitForSeconds(0.01f);
    [SerializeField] private TextMeshProUGUI targetText;

    private string key;
    private string message;

    private void Awake()
    {
        targetText.SetText(string.Empty);
    }

    public void UpdateText()
    {
        message = key.Localized();
        ReplaceColorsInMessage(ref message);
        targetText.SetText(message);
    }

    public void SnapText()
    {
        targetText.SetText(message);
    }

    public IEnumerator TypeText(string key)
    {
        var nextChirp = 0;
        var inColorTag = false;
        var activeTag = "";

        this.key = key;
        message = key.Localized();
        ReplaceColorsInMessage(ref message);

        // Runs one past the last index, so the final step shows the whole message.
        for (int letterIndex = 0; letterIndex <= message.Length; letterIndex++)
        {
            if (letterIndex < message.Length)
            {
                var check = message[letterIndex].ToString();
                // Spaces produce no step, so there is no wait or chirp for them.
                if (check == " ")
                {
                    continue;
                }

                // Tags are skipped whole. An opening tag jumps past its '>' and marks a closing
                // tag as pending, and the next '<' is treated as that closing tag and jumped over
                // too.
                if (check == "<")
                {
                    if (inColorTag)
                    {
                        inColorTag = false;
                        letterIndex = message.IndexOf(">", letterIndex) + 1;
                    }
                    else
                    {
                        inColorTag = true;
                        var end = message.IndexOf(">", letterIndex);
                        activeTag = "</color>";
                        letterIndex = end + 1;
                    }
                }
            }

            // Chirps on the first step and then every 3 or 4 steps, since integer Random.Range
            // excludes 5.
            if (--nextChirp <= 0)
            {
                AudioManager.PlayClip(textChirp);
                nextChirp = Random.Range(3, 5);
            }

            var currentText = message.Substring(0, letterIndex);
            if (inColorTag)
            {
                // Appending the pending closing tag keeps partly typed coloured text well-formed
                // for TextMeshPro.
                currentText += activeTag;
            }

            targetText.text = currentText;
            yield return typeInInterval;
        }
    }

    /// <summary>
    /// Placeholders are replaced before typing starts, so they never appear partly typed.
    /// </summary>
    void ReplaceColorsInMessage(ref string message)
    {
        message = message.Replace("$chaosColor", "#BD4B22FF");
        message = message.Replace("$orderColor", "#29AFB2FF");
        message = message.Replace("$highlightColor", "#FFFFFFFF");
    }

    #region Editor

    void OnValidate()
    {
        if (targetText == null)
        {
            targetText = GetComponentInChildren<TextMeshProUGUI>();
        }
    }

    #endregion
}
