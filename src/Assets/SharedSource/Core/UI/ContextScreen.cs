/*
 * Shows a localized, animated context panel. Show plays a sound, sets the text key and raises the
 * animator's "Visible" flag, and Hide lowers it. The first instance becomes the static Instance
 * and hides itself on each WillChangeScene message.
 */
using UnityEngine;

public class ContextScreen : MonoBehaviour
{
    public static ContextScreen Instance;

    [SerializeField]
    private Animator anim;
    [SerializeField]
    private AudioClip showAudioClip;
    [SerializeField]
    private TextLocalizer textLocalizer;

    private void Awake()
    {
        // A later instance returns here, so the existing Instance and its scene-change handler
        // stay in place.
        if (Instance != null)
            return;

        Instance = this;
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, Hide);
    }

    public void Show(string key)
    {
        AudioManager.PlayClip(showAudioClip);
        textLocalizer.SetKey(key);
        anim.SetBool("Visible", true);
    }

    public void Hide()
    {
        anim.SetBool("Visible", false);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, Hide);
    }

    private void OnValidate()
    {
        anim = GetComponent<Animator>();
        textLocalizer = GetComponentInChildren<TextLocalizer>();
    }
}
