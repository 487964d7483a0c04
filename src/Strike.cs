/*
 * Handles the gilli's trigger and collision contacts, telling the GilliPlayer on the object named
 * "Player" to stop the flying sound, release the pigeons or mark the gilli out.
 */
using UnityEngine;

public class Strike : MonoBehaviour {
	GilliPlayer playerControl;
	void Awake() {
		playerControl=GameObject.Find("Player").GetComponent<GilliPlayer>();
	}
		
	void OnTriggerEnter(Collider other){
		string Tag = other.gameObject.tag;
		if(other.gameObject.name == "PegionArea") {
			playerControl.FlyPegions();
		} else if(Tag != "Ground" && Tag != "Untagged" && Tag != "CatchArea" && Tag != "OutOnTouch") {
			playerControl.isStopGillyFlySound = true;
			rigidbody.velocity=Vector3.zero;
			rigidbody.angularVelocity=Vector3.zero;
		} else {
			if(Tag == "OutOnTouch") {
				playerControl.SetOutState((int)GilliHitState.GilliMissing);
			}
			playerControl.isStopGillyFlySound = true;
		}
	}
	void OnCollisionEnter(Collision c){
		playerControl.isStopGillyFlySound = true;
		if(c.collider != null) {
			string Tag = c.collider.tag;
			if(Tag == "OutOnTouch") {
				playerControl.SetOutState((int)GilliHitState.GilliMissing);
			} else if(Tag == "Boundary") {
				// The hit angle is wrapped into 0–360 degrees, so -150 becomes 210. Inside 200–242
				// a boundary touch is allowed, and outside it is out.
				float angle = playerControl.getHitAngle() * Mathf.Rad2Deg;
				if(angle < 0)  {
					angle += 360;
				}
				if(angle > 242 || angle < 200) {
					playerControl.SetOutState((int)GilliHitState.GilliMissing);
				}
			}
		}
	}
}
