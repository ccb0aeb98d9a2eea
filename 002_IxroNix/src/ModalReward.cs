/*
 * A modal variant holding serialized text references for a reward item's attribute, name and
 * count.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class ModalReward : Modal
{
    [SerializeField]
    private Text attributeText;
    [SerializeField]
    private Text itemNameText;
    [SerializeField]
    private Text itemCountText;

    public void SetItemData(EntityData data)
    {
    }

    private void SetAttributeValue(EntityData data)
    {
    }
}
