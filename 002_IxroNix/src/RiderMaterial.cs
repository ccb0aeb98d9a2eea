/*
 * Swaps the main textures of three inspector-assigned rider materials for body, head and hat.
 */
using UnityEngine;

public class RiderMaterial : MonoBehaviour {
	public Material body;
	public Material head;
	public Material hat;

	private Texture bodyTexture;
	private Texture headTexture;
	private Texture hatTexture;

	public void SetBodyTexture(Texture tex) {
		// Writes to the material itself, so every renderer sharing this material shows the new
		// texture.
		body.mainTexture = tex;
	}

	public void SetHeadTexture(Texture tex) {
		head.mainTexture = tex;
	}

	public void SetHatTexture(Texture tex) {
		hat.mainTexture = tex;
	}

	void OnDestroy() {
	}
}
