/*
 * Inspector-set references to a horn anchor object and a skinned mesh renderer, with no behavior.
 */
using UnityEngine;

public class LineUpController : MonoBehaviour
{
	public GameObject hornAnchor;
	public SkinnedMeshRenderer skinnedMeshRenderer;
}
