/*
 * Rotates this object about a pressed "Chunk" collider so it turns with the mouse. A press over a
 * chunk moves the object onto it, stores it as the center and records the cursor's angle around
 * it. While center and target are set, each frame applies the change in that angle, and releasing
 * the button clears both, which stops the turning.
 */
using UnityEngine;

public class AttackIndicatorTest : MonoBehaviour {

	private float angleOffset;
	private Transform center;
	private Transform target;
	private Transform pivot;
	private float deltaRotation;
	private float previousRotation;
	private float currentRotation;
	
	private Vector3 mouseStartPos = Vector3.zero;
	private Vector3 mouseEndPos = Vector3.zero;
	
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);
		if(hit.collider != null && hit.collider.tag == "Chunk")
		{
			if (Input.GetMouseButtonDown(0))
			{
			
				if(mouseStartPos == Vector3.zero)
				{
					mouseStartPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					center = hit.collider.gameObject.transform;
				}
				
				// Starting a new baseline around the pressed land stops the first frame from
				// jumping by the angle left over from the last drag.
				deltaRotation = 0;
				previousRotation = AngleBetweenPoints(center.position, Camera.main.ScreenToWorldPoint(Input.mousePosition));
				transform.position = center.position;
			}
			
			mouseEndPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			target = hit.collider.gameObject.transform;
		}
		
		if(center && target)
		{
			currentRotation = AngleBetweenPoints(transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition));
			// DeltaAngle wraps the step into -180..180, so moving from 359 to 1 degree turns the
			// object by 2 degrees rather than 358.
			deltaRotation = Mathf.DeltaAngle(currentRotation, previousRotation);
			previousRotation = currentRotation;
			
			transform.Rotate(Vector3.back, deltaRotation);
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			mouseStartPos = Vector3.zero;
			mouseEndPos = Vector3.zero;
			
			center = null;
			target = null;
		}
	}
	
	/// <summary>
	/// Measures the direction from position1 to position2 counterclockwise from +x, 0 to 360;
	/// Vector2.Angle stops at 180, so a negative y flips it, e.g. (0,-1) gives 90, then 270.
	/// </summary>
	private float AngleBetweenPoints(Vector2 position1, Vector2 position2)
	{
		Vector2 mouse = position2 - position1;
		Vector2 unit = new Vector2(1, 0);
		float angle = Vector2.Angle(mouse, unit);
		
		if(Vector3.Cross(mouse, unit).z > 0)
		{
			angle = 360 - angle;
		}
		
		return angle;
	}
}
