using UnityEngine;

public class GilliOpponent : MonoBehaviour {
	private GameObject gilliPlayerObj;	// referece to the Player's Game Object
	private GameObject catchPlayer;		// referece to this Player's Game Object

	private GilliPlayer gilliPlayer;	// referece to the Player's Game Script

	// Use this for initialization
	void Start () {
		// The trigger collider sits on a child object; the parent is the fielder compared against
		// possibleCatcher, so this script needs a parent.
		catchPlayer = transform.parent.gameObject;
		// Find is by name, so a scene object named exactly "Player" with a GilliPlayer component
		// is required.
		gilliPlayerObj = GameObject.Find("Player");
		gilliPlayer = gilliPlayerObj.GetComponent<GilliPlayer>();
	}
	
	private void OnTriggerEnter(Collider other) {
		// process the collision only if the possibleCatcher parameter in the Gilli Player is this catcher
		if(other.name == "Gilli" && gilliPlayer.possibleCatcher == catchPlayer) {
			gilliPlayer.CatchNow();
		}
	}
}
