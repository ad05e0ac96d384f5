/*
 * A node on a clickable map, whose look and input depend on its location's visible, cleared and
 * open flags. UpdateState runs on every enable and sets the border colour and collider from those
 * flags. It deactivates the node when the location is hidden. Hover, click and exit react only
 * while the location is open. Clicks are not sent to reactions; they go to the OnClick delegate
 * with this node. Neighbour links are kept free of null entries and self-links, and are drawn as
 * gizmos in the editor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

[SelectionBase, RequireComponent(typeof(BoxCollider2D), typeof(SelectableScaler), typeof(SpriteRenderer))]
public class MapNode : Interactable, IPointerEnterHandler, IPointerExitHandler
{
	public List<MapNode> neighbours = new List<MapNode>();
	/// <summary>
	/// Assigned by whatever owns the map; a null delegate makes clicks play audio and bob without
	/// further effect.
	/// </summary>
	public Action<MapNode> OnClick;

	public bool autoClear = false;
	public bool showQuestionMark = false;
	public Location location;
	public Animator revealAnimator;
	public SpriteRenderer artworkRenderer;
	public SpriteRenderer borderRenderer;

	[SerializeField]
	protected BoxCollider2D boxCollider2D;
	[SerializeField]
	protected SelectableScaler selectableScaler;

	/// <summary>
	/// Subclasses override this to suppress the hover tooltip.
	/// </summary>
	protected virtual bool ShowTooltip
	{
		get
		{
			return true;
		}
	}

	void OnEnable()
	{
		UpdateState();
	}

	void Start()
	{
		// Drops links to nodes deleted in the editor, so neighbour lookups at runtime never meet
		// null.
		neighbours.RemoveAll(m => m == null);
	}

	/// <summary>
	/// Border colours: transparent when cleared, yellow when open, red when visible but closed.
	/// Only an open location keeps its collider enabled, so cleared and closed nodes get no pointer
	/// events.
	/// </summary>
	public virtual void UpdateState()
	{
		borderRenderer.color = Color.yellow;

		if(location.visible)
		{
			if (location.cleared)
			{
				artworkRenderer.color = DCColors.transparent;
				borderRenderer.color = DCColors.transparent;
				boxCollider2D.enabled = false;
			}
			else if (location.open)
			{
				boxCollider2D.enabled = true;
				borderRenderer.color = Color.yellow;
			}
			else
			{
				boxCollider2D.enabled = false;
				borderRenderer.color = Color.red;
			}
		}
		else
		{
			// This also runs from OnEnable, so a hidden location switches itself off as soon as it
			// is enabled.
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// MapNode re-implements IPointerEnterHandler, so the event system calls this method instead of
	/// the base hover handler.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (location.open)
		{
			AudioManager.PlayClip(hoverAudioClip);

			borderRenderer.color = Color.green;

			if (ShowTooltip)
			{
				// An unvisited node flagged for a question mark shows a generic unknown name key
				// instead of revealing the location's name.
				if (showQuestionMark && !location.visited)
				{
					InteractableTooltip.Instance.Show("UNIT/NAME/UNKNOWN");
				}
				else
				{
					InteractableTooltip.Instance.Show(location.nameIdentifier, transform);
				}
			}

			eventData.Reset();
			selectableScaler.ScaleUp();
		}
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
        if (!IsLeftClick(eventData.button)) return;

        if (location.open)
		{
			AudioManager.PlayClip(interactAudioClip);
			OnClick?.Invoke(this);

			eventData.Reset();
			selectableScaler.ScaleBob();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (location.open)
		{
			borderRenderer.color = Color.yellow;
			InteractableTooltip.Instance.Hide();
			eventData.Reset();
			selectableScaler.ScaleDown();
		}
	}

	#region Editor Code
	/// <summary>
	/// Draws each link shifted 0.15 units to one side of its direction. For a neighbour at (1,0,0),
	/// the cross product with forward gives (0,-1,0), an offset of (0,-0.15,0). The reverse link
	/// lands on the opposite side, so links in both directions show as two lines.
	/// </summary>
	void OnDrawGizmos()
	{
		for (int i = 0; i < neighbours.Count; i++)
		{
			if (neighbours[i] == null)
			{
				// Stepping i back keeps the element that moves into this slot from being skipped.
				neighbours.RemoveAt(i--);
				continue;
			}

			var normalOffset = Vector3.Cross(neighbours[i].transform.position - transform.position, Vector3.forward).normalized * 0.15f;

			Gizmos.DrawLine(transform.position + normalOffset, neighbours[i].transform.position + normalOffset);
		}
	}

	void OnValidate()
	{
		if (boxCollider2D == null) boxCollider2D = GetComponent<BoxCollider2D>();
		if (selectableScaler == null) selectableScaler = GetComponentInChildren<SelectableScaler>();

		// Removes links to itself, so a node is never its own neighbour.
		neighbours.RemoveAll(n => n == this);
	}
	#endregion
}
