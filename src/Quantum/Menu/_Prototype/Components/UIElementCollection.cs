/*
 * Tracks which element of a UIElement array has focus and drives hover, unselect, press, click and
 * drag on it from a per-frame UIInput. StateUpdate is the per-frame entry point. It drops null
 * elements and updates each active one. It then moves focus either by directional navigation
 * (non-mouse input) or by hit-testing the pointer (mouse), and returns the index clicked this
 * frame or -1. Every focus change goes through TrySetElementActive, which unselects the old
 * element before hovering the new one. FindNextElement chooses the target from explicit neighbour
 * links or from rect geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Quantum.Retimed.Util;

[System.Serializable]
public class UIElementCollection
{
	/// <summary>
	/// Index into Elements of the focused element, -1 for none. The Invoke* methods index Elements
	/// with it directly, so they are only valid while it is not -1.
	/// </summary>
	[NonSerialized] public int Active = -1;

	public UIElement[] Elements;
	/// <summary>
	/// Parallel to Elements. Entry i is the rect that is hit-tested and measured for element i: its
	/// HoverArea if set, otherwise its own transform.
	/// </summary>
	[NonSerialized] public RectTransform[] Transforms;

	/// <summary>
	/// Set by a press and cleared by the matching release. A click only fires if the release
	/// arrives while this is set, and focus moving to another element clears it.
	/// </summary>
	[NonSerialized] public bool HeldDown = false;
	/// <summary>
	/// When set, held (repeating) navigation input no longer moves focus; only fresh presses do.
	/// </summary>
	[NonSerialized] public bool DisableRepetedNavigation;
	/// <summary>
	/// Never makes controller input leave focus alone. Allways additionally keeps an element
	/// focused in mouse mode even when the pointer is over nothing.
	/// </summary>
	public EForeActiveElement ForceActiveElement;

	/// <summary>
	/// These callbacks receive the Active index and run before the element's own handler of the
	/// same event.
	/// </summary>
	public Action<int> OnHoverEnter;
	public Action<int> OnUnselect;
	public Action<int> OnPress;
	public Action<int> OnClick;
	
	public UIElementCollection(UIElement[] elements, EForeActiveElement forceActiveElement = EForeActiveElement.ControllerOnly)
	{
		this.ForceActiveElement = forceActiveElement;
		Elements = elements;
		Init();
	}
	
	public void Init()
	{
		// Built fresh each time, so calling Init again after Elements is replaced re-syncs the
		// parallel arrays.
		Transforms = new RectTransform[Elements.Length];
		for (int i = 0; i < Elements.Length; i++)
		{
			UIElement element = Elements[i];
			if (element.HoverArea != null)
				Transforms[i] = element.HoverArea;
			else
				Transforms[i] = (RectTransform) element.transform;
			// Unselect runs before Init so every element starts in its non-hovered look.
			Elements[i].Unselect();
			Elements[i].Init();
		}
	}

	public void InvokeHoverEnter()
	{
		OnHoverEnter?.Invoke(Active);
		Elements[Active].OnHoverEnter();
	}

	public void InvokeUnselect()
	{
		OnUnselect?.Invoke(Active);
		Elements[Active].Unselect();
	}
	
	public void InvokePress(UIInput uiInput)
	{
		OnPress?.Invoke(Active);
		Elements[Active].OnPress(uiInput);
	}
	
	public void InvokeClick(UIInput uiInput)
	{
		OnClick?.Invoke(Active);
		Elements[Active].OnClick(uiInput);
	}

	public void ResetSelection(bool selectFirst)
	{
		// true focuses index 0; false passes -1, which only clears focus because of the range
		// check below.
		ResetSelection( selectFirst ? 0 : -1);
	}
	
	public void ResetSelection(int newIndex)
	{
		// Only the focused element gets the OnUnselect callback. The loop below resets the rest
		// silently.
		if (Active != -1)
		{
			InvokeUnselect();
			Active = -1;
			HeldDown = false;
		}
		
		for (int i = 0; i < Elements.Length; i++)
			Elements[i].Unselect();

		// An out-of-range index leaves nothing focused. playSound is false so the initial focus is
		// silent. Only activeInHierarchy is checked later, not Selectable.
		if(newIndex >= 0 && newIndex < Elements.Length)
			TrySetElementActive(newIndex, false);
	}

	public int StateUpdate(UIInput uiInput)
	{
		// Destroyed Unity objects compare equal to null, so removed elements are pruned here and
		// their rects on the next lines.
		Elements = Elements.RemoveAll(e => e == null);
		// Fallback when Init never ran: it uses each element's own transform and ignores
		// HoverArea.
		if (Transforms == null)
			Transforms = Elements.Select(e => (RectTransform) e.transform).ToArray();

		Transforms = Transforms.RemoveAll( e => e == null);
		for (int i = 0; i < Elements.Length; i++)
		{
			if (Elements[i].gameObject.activeInHierarchy)
				Elements[i].OnUpdate(uiInput);
		}

		// If the focused element stopped being selectable, focus moves on as if navigating down.
		if (Active != -1 && !Elements[Active].Selectable)
		{
			int newIndex = FindNextElement(NavigationDirection.Down, Vector2.down);
			if (newIndex != -1 && newIndex != Active)
				TrySetElementActive(newIndex);
		}

		if (uiInput.InputType != InputType.Mouse)
		{
			if (ForceActiveElement != EForeActiveElement.Never)
			{
				// With nothing focused, -1 makes TrySetElementActive pick the first selectable
				// element without sound.
				if (Active == -1)
					TrySetElementActive(-1);
				else
				{
					// The focused element may consume navigation itself (a slider or selection
					// changing its value). Focus moves only when OnNavigation returns false.
					if (Active < 0 || !Elements[Active].OnNavigation(uiInput))
					{
						// Directions are checked right, left, up, down, and each later result
						// overwrites the earlier one. For example, right plus down pressed
						// together moves down.
						int listActive = Active;

						if (uiInput.NavigateRight)
						{
							if (!DisableRepetedNavigation || !uiInput.HoldNavigateRight)
								listActive = FindNextElement(NavigationDirection.Right, Vector2.right);
						}

						if (uiInput.NavigateLeft)
						{
							if (!DisableRepetedNavigation || !uiInput.HoldNavigateLeft)
								listActive = FindNextElement(NavigationDirection.Left, Vector2.left);
						}

						if (uiInput.NavigateUp)
						{
							if (!DisableRepetedNavigation || !uiInput.HoldNavigateUp)
								listActive = FindNextElement(NavigationDirection.Up, Vector2.up);
						}

						if (uiInput.NavigateDown)
						{
							if (!DisableRepetedNavigation || !uiInput.HoldNavigateDown)
								listActive = FindNextElement(NavigationDirection.Down, Vector2.down);
						}

						// FindNextElement returns Active to stay put or -1 when nothing is found;
						// neither changes focus.
						if (listActive != -1 && listActive != Active)
							TrySetElementActive(listActive);
					}

					// If confirm goes down and up in the same frame, press and click both run, in
					// that order.
					if (uiInput.ConfirmDown)
					{
						InvokePress(uiInput);
						HeldDown = true;
					}

					if (uiInput.ConfirmUp && HeldDown)
					{
						InvokeClick(uiInput);
						HeldDown = false;
						// The only non -1 return in this branch is a completed confirm click.
						return Active;
					}
				}
			}
		}
		else // Mouse
		{
			// mostActive is the element under the pointer, and the last one in array order wins on
			// overlap. pressDownActive is set only by such a hit. distancePointerActive is the
			// closest element overall.
			int mostActive = -1;

			int pressDownActive = -1;
			float minPointerDistanceToElementSqr = float.MaxValue;
			int distancePointerActive = -1;

			// With Allways, the current focus is the default candidate, so moving the pointer off
			// all elements keeps it.
			if (ForceActiveElement == EForeActiveElement.Allways)
			{
				if (Active == -1)
					TrySetElementActive(-1);
				mostActive = Active;
			}

			for (int i = 0; i < Elements.Length; i++)
			{
				UIElement element = Elements[i];
				if (!element.gameObject.activeInHierarchy || element.Inactive || element.Interaction == InteractionType.ControllerOnly)
					continue;
				RectTransform rect = Transforms[i];

				// A hit sets the distance to 0 so the nearest element is also this one.
				if (RectTransformUtility.RectangleContainsScreenPoint(rect, uiInput.MousePosition, Game.Current.References.Camera))
				{
					mostActive = i;
					pressDownActive = i;
					minPointerDistanceToElementSqr = 0;
					distancePointerActive = i;
					continue;
				}

				// The local point is relative to the rect's pivot, so distance is measured to the
				// pivot, not to the rect's edge.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, uiInput.MousePosition,
					Game.Current.References.Camera, out Vector2 pointerLocalPosition);

				float distanceToSqr = pointerLocalPosition.sqrMagnitude;

				if (distanceToSqr < minPointerDistanceToElementSqr)
				{
					distancePointerActive = i;
					minPointerDistanceToElementSqr = distanceToSqr;
				}
			}

			if (mostActive != Active)
			{
				if (mostActive == -1)
				{
					// While a press is held, leaving the element keeps it focused and re-hovers it
					// each frame, so the release can still be resolved.
					if (HeldDown)
						InvokeHoverEnter();
					else
					{
						InvokeUnselect();
						Active = -1;
					}
				}
				else
				{
					// Hovering a different element cancels any held press.
					HeldDown = false;
					if (Active != -1)
						InvokeUnselect();
					TrySetElementActive(mostActive);
				}
			}

			if (Active != -1)
			{
				// A mouse down only counts when the pointer is over an element this frame.
				if (uiInput.MouseDown && pressDownActive != -1)
				{
					InvokePress(uiInput);
					HeldDown = true;
				}
				else if (uiInput.MouseUp && HeldDown)
				{
					// Releasing over the pressed element clicks it. Releasing elsewhere unselects
					// it and hovers the element nearest the pointer.
					if (Active == pressDownActive)
						InvokeClick(uiInput);
					else
					{
						InvokeUnselect();
						Active = distancePointerActive;
						InvokeHoverEnter();
					}
					HeldDown = false;
					// Returns Active after any release that ends a held press, whether it clicked
					// or not.
					return Active;
				}
				else if(HeldDown)
					Elements[Active].OnDrag(uiInput);
			}
		}

		return -1;
	}

	/// <summary>
	/// Switches focus only if the target's GameObject is active in the hierarchy; Selectable is not
	/// checked here. The old element is unselected before the new one is hovered.
	/// </summary>
	public void TrySetElementActive(int newActive, bool playSound = true)
	{
		// If -1 is requested while nothing is active,
		// simply select the first selectable element without playing a sound.
		if (newActive == -1 && Active == -1)
		{
			newActive = FirstSelectableElement();
			playSound = false;
		}

		// A -1 target (no selectable element found) or an inactive target leaves focus unchanged.
		if (newActive != -1 && Elements[newActive].gameObject.activeInHierarchy)
		{
			if (Active != -1)
			{
				InvokeUnselect();
				HeldDown = false;
			}

			Active = newActive;
			InvokeHoverEnter();
			
			if(playSound)
				Game.PlaySound(Game.Assets.AudioSettings.MenuSelect);
		}
	}

	/// <summary>
	/// Returns the index to move to, Active to stay, or -1. Explicit links are tried first, then an
	/// overlap pass, then a scored fallback pass.
	/// </summary>
	public int FindNextElement(NavigationDirection directionType, Vector2 dir)
	{
		if (Active == -1)
			return FirstSelectableElement();

		UIElement current = Elements[Active];
		// NavigationMode.None pins focus on this element.
		if (current.Navigation == NavigationMode.None)
			return Active;

		// Explicit navigation
		// Follow naviagtion chain until we hit a selectable one or no further navigations are avaivelle
		if (current.Navigation == NavigationMode.Explicit)
		{
			UIElement explicitNeighbour = null;
			// The visited set ends chains that loop. For example, A→B→A with B unselectable stops
			// at the revisit, B is still unselectable, and Active is returned.
			HashSet<UIElement> visited = new HashSet<UIElement> { current };
			while (true)
			{
				switch (directionType)
				{
					case NavigationDirection.Right:
						explicitNeighbour = current.RightNeighbour;
						break;
					case NavigationDirection.Left:
						explicitNeighbour = current.LeftNeighbour;
						break;
					case NavigationDirection.Up:
						explicitNeighbour = current.UpNeighbour;
						break;
					case NavigationDirection.Down:
						explicitNeighbour = current.DownNeighbour;
						break;
				}

				if (explicitNeighbour == null || explicitNeighbour.Selectable || !visited.Add(explicitNeighbour))
					break;

				current = explicitNeighbour;
			}

			if (explicitNeighbour == null || !explicitNeighbour.Selectable)
				return Active;

			// A neighbour that is not in Elements keeps focus where it is.
			int explicitResult = Array.IndexOf(Elements, explicitNeighbour);
			return explicitResult >= 0 ? explicitResult : Active;
		}

		//Automatic navigation
		dir = dir.normalized;
				
		// The direction is rotated into the focused rect's local space so the edge point follows
		// the rect's rotation.
		Vector3 localDir = Quaternion.Inverse(Transforms[Active].rotation) * dir;
		// A world-space point on the focused rect's edge in the travel direction, used only by the
		// fallback pass.
		Vector3 worldPos = Transforms[Active].TransformPoint(GetPointOnRectEdge(Transforms[Active], localDir));
		Bounds2D bounds = new Bounds2D(Transforms[Active]);
		
		float minLocalDist = float.MaxValue;
		int minLocalIndex = -1;

		//Find elements in the general direction by checking for bounds overlap
		for (int i = 0; i < Elements.Length; i++)
		{
			UIElement e = Elements[i];
			if(i == Active || !e.Selectable || e.Navigation == NavigationMode.None || e.Interaction == InteractionType.MouseOnly)
				continue;

			RectTransform eTransform = Transforms[i];
			Bounds2D eBounds = new Bounds2D(eTransform);

			// First pass: a candidate must overlap the focused bounds on the perpendicular axis
			// and have its centre on the travel side. The smallest centre distance wins. For
			// example, moving Up from y=0 with overlapping candidates at y=50 and y=120 picks
			// y=50; y=-30 is rejected.
			if (directionType == NavigationDirection.Up || directionType == NavigationDirection.Down)
			{
				float dist = eBounds.Center.y - bounds.Center.y;
				// This parses as (direction is Up) == (dist > 0), so Down accepts dist <= 0.
				if (MathUtil.RangeOverlap(bounds.Min.x, bounds.Max.x, eBounds.Min.x, eBounds.Max.x) &&
					directionType == NavigationDirection.Up == dist > 0 && minLocalDist > Mathf.Abs(dist))
				{
					minLocalDist = Mathf.Abs(dist);
					minLocalIndex = i;
				}
			}
			else
			{
				float dist = eBounds.Center.x - bounds.Center.x;
				if (MathUtil.RangeOverlap(bounds.Min.y, bounds.Max.y, eBounds.Min.y, eBounds.Max.y) &&
					directionType == NavigationDirection.Right == dist > 0 && minLocalDist > Mathf.Abs(dist))
				{
					minLocalDist = Mathf.Abs(dist);
					minLocalIndex = i;
				}
			}
		}

		if (minLocalIndex != -1)
			return minLocalIndex;

		//Find elements in the general direction (over generous) and choose the one with the best alignment to distance ratio
		float bestElementScore = float.NegativeInfinity;
		int bestElementIndex = -1;
		
		for (int i = 0; i < Elements.Length; i++)
		{
			UIElement e = Elements[i];

			if (i == Active || e.Inactive || !e.gameObject.activeInHierarchy || e.Navigation == NavigationMode.None || e.Interaction == InteractionType.MouseOnly)
				continue;

			RectTransform eRt = Transforms[i];
			// rect.center is in local space and is converted to world space on the next line.
			Vector3 elementCenter = eRt.rect.center;
			Vector3 v = eRt.TransformPoint(elementCenter) - worldPos;

			// check if the element is in the right general direction
			float dot = Vector3.Dot(dir, v);
			if (dot <= 0)
				continue;
			
			// smaller Vector3.SqrMagnitude = vector component making dot product bigger
			float elementScore = dot / v.sqrMagnitude;
			if(elementScore <= bestElementScore)
				continue;
			
			bestElementScore = elementScore;
			bestElementIndex = i;
		}

		// -1 when no element lies ahead of the edge point.
		return bestElementIndex;
	}
	
	/// <summary>
	/// Checks only Selectable, not activeInHierarchy.
	/// </summary>
	private int FirstSelectableElement()
	{
		for (int i = 0; i < Elements.Length; i++)
			if (Elements[i].Selectable)
				return i;
		return -1;
	}
	
	/// <summary>
	/// Destroys the elements' GameObjects. The collection cannot be used again until Elements is
	/// reassigned and Init runs.
	/// </summary>
	public void Destroy()
	{
		if (Elements != null)
			for (int i = 0; i < Elements.Length; i++)
				UnityEngine.Object.Destroy(Elements[i].gameObject);
		Elements = null;
		Transforms = null;
		Active = -1;
		HeldDown = false;
	}
	
	/// <summary>
	/// Scales dir so its larger component is 1, then maps it onto the rect. For example, dir
	/// (1,0.5) on a 200x100 rect centred at the origin gives (100,25), on the right edge. A zero
	/// dir yields the centre; a null or destroyed rect yields zero.
	/// </summary>
	private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
	{
		if(rect) 
		{
			if (dir != Vector2.zero)
				dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			dir = rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
		}
		return rect ? (Vector3) dir : Vector3.zero;
	}
}
