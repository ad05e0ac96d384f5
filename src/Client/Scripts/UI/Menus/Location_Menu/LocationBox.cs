/*
 * Pops up a box with a location name, sized to the text plus 50 units, and keeps it for three
 * seconds. It then shrinks the width by 250 units per second until it reaches zero and
 * deactivates, so a 250-wide box takes one second to vanish.
 */
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.RectTransform;

public class LocationBox : MonoBehaviour
{
    /// <summary>
    /// With the default of 0, the box shrinks as soon as it is active, until SetKey sets a later
    /// time.
    /// </summary>
    public float scaleDownStartTime = 0f;

    [SerializeField]
    private RectTransform rectTransform;
	[SerializeField]
	private RectTransform textRectTransform;
	[SerializeField]
    private TextLocalizer textLocalizer;

	private void Awake()
	{
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
	}

	private void OnLocalizationChanged()
	{
		// Resizes for a new language only before shrinking starts, so the shrink is not undone.
		if (Time.time < scaleDownStartTime)
		{
			UpdateRectTransform();
		}
	}

	public void SetKey(string key)
    {
		textLocalizer.SetKey(key);
        scaleDownStartTime = Time.time + 3f;
        gameObject.SetActive(true);
        UpdateRectTransform();
    }

	private void UpdateRectTransform()
	{
		rectTransform.SetSizeWithCurrentAnchors(Axis.Horizontal,
			LayoutUtility.GetPreferredWidth(textRectTransform) + 50f);
	}

	private void Update()
    {
        if (Time.time >= scaleDownStartTime)
        {
            rectTransform.SetSizeWithCurrentAnchors( Axis.Horizontal,
                 rectTransform.sizeDelta.x - Time.deltaTime * 250f);
            if (rectTransform.sizeDelta.x <= 0f)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
