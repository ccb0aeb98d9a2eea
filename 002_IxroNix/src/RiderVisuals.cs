/*
 * Exposes the serialized bone references of a spawned rider body.
 */
using UnityEngine;

public class RiderVisuals : MonoBehaviour 
{
	[SerializeField]
	private RiderBipedReferences	references;
	
	public RiderBipedReferences References
	{
		get
		{
			return references;
		}
	}
}
