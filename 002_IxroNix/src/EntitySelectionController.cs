/*
 * Runs a carousel of selectable characters. The selected entry tweens from wherever it is to
 * characterAnchor, with a vertical offset curve added on top. The entry it replaces tweens to
 * offScreenAnchor and is disabled when it arrives. Entries are appended by AddSelectable, either
 * from an existing transform or by loading a lineup asset for rider or bull data. List indices
 * drive Next, Prev, the arrow keys, SetEntity and SetRandomEntity through SetSelection, and each
 * change passes the new entry's data to statsPanel. Awake creates the list, so it must run before
 * anything is added.
 */
using System.Collections.Generic;
using UnityEngine;
using IxroNix;

public class EntitySelectionController : MonoBehaviour 
{	
	[ClampedCurve(0, -1, 1, 1)]
	public AnimationCurve yOffsetCurveIn;
	[ClampedCurve(0, -1, 1, 1)]
	public AnimationCurve yOffsetCurveOut;

	public Transform characterAnchor;
	public Transform offScreenAnchor;

	/// <summary>
	/// -1 means nothing is selected.
	/// </summary>
	int activeEntityIndex = -1;

	EntitySelection activeEntity;
	List<EntitySelection> selectableEntities;

	public List<Transform> selectionTransforms;

	public IEntityStatsPanel statsPanel;

	public Easing.Mode easingMode = Easing.Mode.EaseInOutQuad;
	public float moveInTime = 1.0f;
	public float moveOutTime = 1.0f;

	/// <summary>
	/// Pairs a scene transform with its data and holds the id of the tween currently moving it.
	/// </summary>
	private class EntitySelection
	{
		public Transform transform;
		public EntityData data;
		
		int tweenId;

		/// <summary>
		/// Entries built from a bare transform start hidden and carry no data.
		/// </summary>
		public EntitySelection (Transform transform)
		{
			this.transform = transform;
			this.transform.gameObject.SetActive(false);
		}
		
		public EntitySelection (Transform transform, EntityData data)
		{
			this.transform = transform;
			this.data = data;
		}

		public void MoveTo (float time, AnimationCurve yOffset, Easing.Mode mode, bool disableOnDone, Transform target)
		{
			transform.gameObject.SetActive(true);

			// Stops a move still in progress so two tweens never drive the same position.
			if (tweenId >= 0)
				TweenTG.Stop(tweenId);

			if (!transform.gameObject.activeSelf)
			{
				transform.gameObject.SetActive(true);
			}

			// The start point is captured once, but target.position is read every frame, so a
			// moving anchor is followed; at x = 0.5 the result is the eased point between start
			// and target plus yOffset.Evaluate(0.5) units on world up.
			var from = transform.position;

			tweenId = SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, delegate(float x)
			{
				// The transform may have been destroyed by ClearSelection while the tween is still
				// running.
				if (transform != null)
				{
					transform.position = EasingUtility.Interpolate(from, target.position, x, mode);
					transform.position += Vector3.up * yOffset.Evaluate(x);
				}
			}, 
			delegate 
			{
				AnimationDone(disableOnDone);
			});
		}

		void AnimationDone (bool disableOnDone)
		{
			tweenId = -1;
			if (disableOnDone && transform != null)
				transform.gameObject.SetActive(false);
		}
	}

	void Awake ()
	{
		selectableEntities = new List<EntitySelection>();

		characterAnchor.localScale = Vector3.one;
		offScreenAnchor.localScale = Vector3.one;
	}

	public void Next ()
	{
		// Wraps around: with 3 entries, index 2 goes to 0, and -1 also goes to 0.
		SetSelection(activeEntityIndex + 1 > selectableEntities.Count - 1 ? 0 : activeEntityIndex + 1);
	}

	public void Prev ()
	{
		// With 3 entries, index 0 or -1 goes to 2; with no entries, both methods compute an index
		// that SetSelection rejects.
		SetSelection(activeEntityIndex - 1 < 0 ? selectableEntities.Count - 1 : activeEntityIndex - 1);
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.RightArrow)) 
		{
			Next();
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			Prev();
		}
	}

	public void ClearSelection ()
	{
		activeEntityIndex = -1;
		
		if (selectableEntities != null) 
		{
			// Destroys each entry's GameObject, skipping any already gone, while emptying the list
			// from the back.
			for (int i = selectableEntities.Count - 1; i >= 0; i--)
			{
                if (selectableEntities[i].transform != null)
                {
                    Destroy(selectableEntities[i].transform.gameObject);
                }
				selectableEntities.RemoveAt(i);
			}
			selectableEntities.Clear();
		}
	}

	void SetSelection (int newSelection)
	{
		if (newSelection == activeEntityIndex)
			return;

		if (newSelection < 0 || newSelection > selectableEntities.Count - 1)
			return;

		// The new entry moves in before the old one moves out, and activeEntityIndex still points
		// at the outgoing entry until both moves have started.
		selectableEntities[newSelection].MoveTo(moveInTime, yOffsetCurveIn, easingMode, false, characterAnchor);
		
		if (activeEntityIndex >= 0)
			selectableEntities[activeEntityIndex].MoveTo(moveOutTime, yOffsetCurveOut, easingMode, true, offScreenAnchor);
		
		activeEntityIndex = newSelection;

		statsPanel.SetData(selectableEntities[activeEntityIndex].data);
	}

	public void AddSelectable (Transform target)
	{
		selectableEntities.Add(new EntitySelection(target));
	}

	public void AddSelectable (EntityData data)
	{
		// The entry is appended only when the asset callback fires, so it is not selectable right
		// after this call returns, and entries land in completion order.
		System.Action<GameObject> CompleteAction = delegate(GameObject g)
		{
			g.transform.SetParent(offScreenAnchor, false);
			selectableEntities.Add(new EntitySelection(g.transform, data));
		};

        // Uses an exact type match, so subclasses of RiderStats or BullStats and any other data
        // type add nothing.
        if (data.GetType() == typeof(RiderStats))
        {
            ((RiderStats)data).GetLineupAsset(CompleteAction);
        }
        else if (data.GetType() == typeof(BullStats))
        {
            ((BullStats)data).GetLineupAsset(CompleteAction);
        }
	}

    public void AddAndSetSelectableForced(EntityData data, Transform t)
    {
        t.SetParent(offScreenAnchor, false);

        EntitySelection forcedSelection = new EntitySelection(t, data);
        t.gameObject.SetActive(true);

        // The tween is not stored in the entry and activeEntityIndex is unchanged, so the forced
        // entry is shown without becoming the current selection.
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(moveInTime, delegate(float f)
        {
            if (forcedSelection != null && offScreenAnchor != null && characterAnchor != null && forcedSelection.transform != null)
            {
                forcedSelection.transform.position = EasingUtility.Interpolate(offScreenAnchor.position, characterAnchor.position, f, easingMode);
                forcedSelection.transform.gameObject.SetActive(true);
            }
        });
        selectableEntities.Add(forcedSelection);

        statsPanel.SetData(forcedSelection.data);
    }

    public void SetEntity (EntityData target)
	{
		for (int i = 0; i < selectableEntities.Count; i++)
		{
			// Uses reference equality; the first match wins, and no match leaves the selection as
			// it is.
			if (selectableEntities[i].data == target)
			{
				SetSelection(i);
				return;
			}
		}
	}

	public void SetRandomEntity ()
	{
		var selection = Random.Range(0, selectableEntities.Count);
		// With a single entry the retry loop is skipped, and selecting the already active index
		// then does nothing in SetSelection.
		if (selectableEntities.Count > 1)
		{
			while (selection == activeEntityIndex)
			{
				selection = Random.Range(0, selectableEntities.Count);
			}
		}
		SetSelection(selection);
	}

	public EntityData GetSelectedEntityData ()
	{
		// Requires a current selection; with activeEntityIndex at -1 the list indexer throws.
		return selectableEntities[activeEntityIndex].data;
	}
}
