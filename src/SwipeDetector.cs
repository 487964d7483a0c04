using UnityEngine;

/// <summary>
/// Sits on the Player object: a one-finger touch that ends at least minSwipeDistance pixels from where it
/// began is a swipe, handed to GilliPlayer.TryFlyHit as the angle of its screen vector.
/// </summary>
public class SwipeDetector : MonoBehaviour
{
	public float minSwipeDistance = 10f;
	
	private Vector2 swipeStart;
	private GilliPlayer gilliPlayer;
	
	void Start ()
	{
		gilliPlayer = GetComponent<GilliPlayer>();
	}
	
	void Update ()
	{
		if(Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Began)
			{
				swipeStart = touch.position;
			}
			else if(touch.phase == TouchPhase.Ended)
			{
				Vector2 swipe = touch.position - swipeStart;
				if(swipe.magnitude >= minSwipeDistance)
				{
					gilliPlayer.TryFlyHit(Mathf.Atan2(swipe.y, swipe.x));
				}
			}
		}
	}
}
