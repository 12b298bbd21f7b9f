using UnityEngine;

public class ModelSpin : MonoBehaviour {
	
	public float rotationRate = 0.2f;			// rate at which player rotate the character with touch gestures
	private Vector2 lastTouchPos;				// position of touch on previous frame of swipe
	
	private float rotationSpeedX;				// X speed of rotation
	private float rotationSpeedY;				// Y speed of rotation
	private float rotationDampening = 0.95f;	// rate of rotation slow down when player's finger is not touching the screen
	
	private int staticTouchCount;				// if player's finger is held still above a certain number of frames, we stop spin imediately
	
	private bool touchSpinActive;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];
            touchSpinActive = true;
			if(touch.phase == TouchPhase.Moved)
			{
                staticTouchCount = 0;
                // Speed is the finger's per-frame delta times rotationRate, e.g. 20 px at 0.2
                // gives 4 degrees per frame.
                rotationSpeedX = (touch.position.x - lastTouchPos.x) * rotationRate;
                rotationSpeedY = (touch.position.y - lastTouchPos.y) * rotationRate;
                lastTouchPos.x = touch.position.x;
                lastTouchPos.y = touch.position.y;
            } else if(touch.phase == TouchPhase.Began) {
                // Reset on touch start so the first Moved delta is not measured from the previous
                // swipe.
                lastTouchPos.x = touch.position.x;
                lastTouchPos.y = touch.position.y;
            } else if(touch.phase == TouchPhase.Stationary) {
                staticTouchCount++;
                // One stationary frame is tolerated; the second in a row stops the spin.
                if(staticTouchCount > 1) {
                    touchSpinActive = false;
                }
                
            }else if(touch.phase == TouchPhase.Ended && staticTouchCount>0) {
                staticTouchCount = 0;
                touchSpinActive = false;
            }
        }
		
		if(touchSpinActive)
		{
        	transform.Rotate(rotationSpeedY, rotationSpeedX, 0, Space.World);
       		// Decay is per frame, so coast length depends on frame rate.
       		rotationSpeedX *= rotationDampening;
        	rotationSpeedY *= rotationDampening;
			// Stops once both speeds drop below about 0.22 degrees per frame, the square root of
			// 0.05.
			if(rotationSpeedX*rotationSpeedX < 0.05 && rotationSpeedY*rotationSpeedY < 0.05)
				touchSpinActive = false;
		}
	}
}
