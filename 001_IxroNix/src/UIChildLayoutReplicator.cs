using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// This script copies the min/preferred/flexible width/height that the layout system reports for this object onto a target LayoutElement
// This is very useful if you need to resize one layout to match that of another, such as nested Horizontal Layout Groups

[ExecuteInEditMode]
public class UIChildLayoutReplicator : UIBehaviour
{
    [SerializeField]
    LayoutElement m_target;

    /// <summary>
    /// Cached in Awake; with ExecuteInEditMode the callbacks below can also run in the editor.
    /// </summary>
    RectTransform m_transform;

    protected override void Awake ()
    {
        base.Awake();
        m_transform = GetComponent<RectTransform>();
    }

    protected override void OnEnable ()
    {
        // Re-copied whenever size, animation or canvas parent changes, so the target follows this
        // object's reported layout.
        QueryAndSetDimenions();
    }

    protected override void OnRectTransformDimensionsChange ()
    {
        QueryAndSetDimenions();
    }

    protected override void OnDidApplyAnimationProperties ()
    {
        QueryAndSetDimenions();
    }

    protected override void OnCanvasHierarchyChanged ()
    {
        QueryAndSetDimenions();
    }

    public void QueryAndSetDimenions()
    {
        // Without a target this component does nothing.
        if(m_target == null)
        {
            return;
        }
        // Copies the values the layout system calculates for this object, not its own
        // LayoutElement, so content-driven sizes are passed on to the target.
        m_target.minWidth = LayoutUtility.GetMinWidth(m_transform);
        m_target.minHeight = LayoutUtility.GetMinHeight(m_transform);
        m_target.flexibleWidth = LayoutUtility.GetFlexibleWidth(m_transform);
        m_target.flexibleHeight = LayoutUtility.GetFlexibleHeight(m_transform);
        m_target.preferredWidth = LayoutUtility.GetPreferredWidth(m_transform);
        m_target.preferredHeight = LayoutUtility.GetPreferredHeight(m_transform);
    }
}
