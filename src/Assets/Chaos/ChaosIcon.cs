/*
 * Shows one of two highlight objects with a matching sound, and hides both on awake and disable.
 */
using UnityEngine;

public class ChaosIcon : MonoBehaviour
{
    public AudioClip chaosClip;
    public AudioClip orderClip;
    
    [SerializeField] private GameObject chaosObject;
    [SerializeField] private GameObject orderObject;
    
    void Awake()
    {
        ClearHighlight();
    }

    void OnDisable()
    {
        ClearHighlight();
    }

    public void Highlight(bool isRed)
    {
        // One call plays the chaos or order clip and activates only the matching object.
        AudioManager.PlayClip(isRed ? chaosClip : orderClip, true, 1f);
        chaosObject.SetActive(isRed);
        orderObject.SetActive(!isRed);
    }

    public void ClearHighlight()
    {
        chaosObject.SetActive(false);
        orderObject.SetActive(false);
    }
}
