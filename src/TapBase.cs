/*
 * Pulses the transparency of a tappable base and passes single taps on it to the GilliPlayer while
 * pan-and-zoom mode is on.
 */
using UnityEngine;

public class TapBase : MonoBehaviour {
	private float maxAlpha = 0.3f;
	private float changeRate = 0.005f;
	private float changeDir = 1;
	private Color col;
	private float minAlpha;
	private float opacity;
	private bool isAnimate = true;
	public GameObject Player; 
	private GilliPlayer gilliPlayer;
	// Use this for initialization
	void Start () {
		setAnimation(isAnimate);
		col = renderer.material.GetColor("_Color");
		gilliPlayer = Player.GetComponent<GilliPlayer>();
	}	
	// Update is called once per frame
	void Update () {
		if(isAnimate) {
			// Opacity moves 0.005 per frame between minAlpha, which stays zero, and 0.3, so one
			// sweep takes 60 frames. The equality checks below work because Clamp returns the
			// bound itself.
			opacity = Mathf.Clamp(opacity + (changeRate * changeDir), minAlpha, maxAlpha);
		} else {
			opacity = 0;
		}
		col.a = opacity;
		renderer.material.SetColor("_Color", col);
		if(gilliPlayer.gameOrg.isPanAndZoom) {
			// The direction flips only during pan-and-zoom; otherwise opacity rests at the bound
			// it reached.
			if(opacity == minAlpha && isAnimate) {
				changeDir = 1;
			} else if(opacity == maxAlpha && isAnimate) {
				changeDir = -1;
			}
		}
	}
	
	public void setAnimation(bool state) {
		isAnimate = state;
		// The collider is turned off with the pulse, so OnMouseDown cannot fire while the base is
		// hidden.
		collider.enabled = state;
	}
	
	void OnMouseDown() {
		if(gilliPlayer.gameOrg.isPanAndZoom && Input.touchCount <= 1) {
			gilliPlayer.OnBaseClick();
		}
	}
}
