/*
 * Holds the TextMeshPro label of a damage popup; it has no behaviour of its own.
 */
using TMPro;
using UnityEngine;

public class DamagePopUp : MonoBehaviour {
    public TextMeshProUGUI text;
}
