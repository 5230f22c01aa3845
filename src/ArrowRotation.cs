/*
 * While the left mouse button is held, sets the object's z rotation to the counterclockwise angle,
 * 0 to 360 degrees, from its starting up direction to the cursor.
 */
using UnityEngine;

public class ArrowRotation : MonoBehaviour 
{	
	private Vector3 startUpVector;
	
	void Start () 
	{
		startUpVector = transform.up;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetMouseButton(0))
		{
			Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
			Vector2 unit = startUpVector;
			float angle = Vector2.Angle(mouse, unit);
			
			if(Vector3.Cross(mouse, unit).z > 0)
			{
				angle = 360 - angle;
			}
			
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, angle);
		}
	}
}
