/*
 * Grows its object slightly on hover or selection and shrinks it back on exit or deselect,
 * animating localScale with coroutines on unscaled time so it keeps working when Time.timeScale is
 * 0. A click on an interactable Selectable plays a bob: back to normal size, then up again. Each
 * start stops the running animation. While a bob runs, the isBobbing flag blocks every other scale
 * request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectableScaler : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerClickHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
	public float scaleAmount = 0.1f;

	public float scaleTime = 0.05f;

	[SerializeField]
	private bool isBobbing;

	/// <summary>
	/// Filled from the same object by OnValidate; enter, select and click do nothing while it is
	/// null.
	/// </summary>
	[SerializeField]
	private Selectable selectable;

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!(null == selectable) && !isBobbing)
		{
			ScaleUp();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!(null == selectable) && !isBobbing && selectable.IsInteractable())
		{
			ScaleBob();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ScaleDown();
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (!(null == selectable) && !isBobbing)
		{
			ScaleUp();
		}
	}

	public void OnDeselect(BaseEventData eventData)
	{
		// Deselect shares the exit path, so losing keyboard or controller selection also scales
		// the object back down.
		OnPointerExit(null);
	}

	public void ScaleUp()
	{
		if (base.isActiveAndEnabled && !isBobbing)
		{
			StopAllCoroutines();
			StartCoroutine(ScaleUpRoutine());
		}
	}

	public void ScaleDown()
	{
		if (base.isActiveAndEnabled && !isBobbing)
		{
			StopAllCoroutines();
			StartCoroutine(ScaleDownRoutine());
		}
	}

	public void ScaleBob()
	{
		if (base.isActiveAndEnabled && !isBobbing)
		{
			StopAllCoroutines();
			StartCoroutine(ScaleBobRoutine());
		}
	}

	private IEnumerator ScaleBobRoutine()
	{
		isBobbing = true;
		// MoveTowards moves at most unscaledDeltaTime/scaleTime per frame, so scaleTime is the
		// time to cover one unit of scale distance, not the animation length; e.g. 1 to 1.1 on all
		// axes is about 0.17 apart, which takes about 0.009 s at scaleTime 0.05, a single frame at
		// 60 fps.
		while (base.transform.localScale != Vector3.one)
		{
			base.transform.localScale = Vector3.MoveTowards(base.transform.localScale, Vector3.one, Time.unscaledDeltaTime / scaleTime);
			yield return null;
		}
		// The bob ends at the enlarged scale, matching the hovered state the pointer is still in.
		Vector3 targetScale = Vector3.one + Vector3.one * scaleAmount;
		while (base.transform.localScale != targetScale)
		{
			base.transform.localScale = Vector3.MoveTowards(base.transform.localScale, targetScale, Time.unscaledDeltaTime / scaleTime);
			yield return null;
		}
		// Cleared only here or in OnDisable; until then ScaleUp, ScaleDown and ScaleBob are
		// ignored.
		isBobbing = false;
	}

	private IEnumerator ScaleUpRoutine()
	{
		Vector3 scaledSize = Vector3.one;
		scaledSize += scaledSize * scaleAmount;
		while (base.transform.localScale != scaledSize)
		{
			base.transform.localScale = Vector3.MoveTowards(base.transform.localScale, scaledSize, Time.unscaledDeltaTime / scaleTime);
			yield return null;
		}
	}

	private IEnumerator ScaleDownRoutine()
	{
		while (base.transform.localScale != Vector3.one)
		{
			base.transform.localScale = Vector3.MoveTowards(base.transform.localScale, Vector3.one, Time.unscaledDeltaTime / scaleTime);
			yield return null;
		}
	}

	private void OnValidate()
	{
		selectable = GetComponent<Selectable>();
	}

	private void OnDisable()
	{
		// If the object is deactivated mid-bob, its coroutine stops, so the flag and scale are
		// reset here to keep scaling from staying blocked.
		isBobbing = false;
		base.transform.localScale = Vector3.one;
	}
}
