using UnityEngine;

/// <summary>
/// Only keeps this object's material at start.
/// </summary>
public class DandaScript : MonoBehaviour {
	private Material sourceMaterial;
	// Use this for initialization
	void Start () {
		sourceMaterial = gameObject.renderer.material;
	}
}
