using UnityEngine;

public class AspectManager : MonoBehaviour
{
	/*
	The aspect properties that we are using, the values
	adapt automaticall to what we input in the inspector.
	*/
	public float targetWidth, targetHeight;

	/// <summary>
	/// The ratio 1.24 maps to orthographic size 7 and 1.9 maps to size 5. Size goes down as the
	/// screen gets wider.
	/// </summary>
	static float minScreenRatio = 1.24f;
	static float maxScreenRatio = 1.9f;

	static float minScreenSize = 7;
	static float maxScreenSize = 5;

	void Start()
	{
		SetDynamicCameraSize ();
	}

	void SetDynamicCameraSize(){
		Camera cam = GetComponent<Camera> ();

		//Get the window's aspect ratio
		float ratio = (float) Screen.width / Screen.height;

		// This value is never used.
		float slope = (maxScreenRatio - minScreenRatio) / (maxScreenSize - minScreenSize);

		// This is a linear map from ratio to size. For example 16:9 (1.78) gives
		// (1.78-1.24)/0.66*(-2)+7, about 5.36. Ratios outside the range extrapolate with no clamp.
		cam.orthographicSize = (ratio - minScreenRatio) / (maxScreenRatio - minScreenRatio) * (maxScreenSize - minScreenSize) + minScreenSize;
	}

	/// <summary>
	/// Letterboxes or pillarboxes the viewport to targetWidth:targetHeight. Start never calls it.
	/// </summary>
	void SetDynamicViewportSize(){
		Camera cam = GetComponent<Camera>();
		//Set the target aspect ratio for the
		//viewport to augmented the width.
		float targetAspect = targetWidth /targetHeight;

		//Get the window's aspect ratio
		float windowAspect = (float)Screen.width / Screen.height;

		//Get the scale values we need for the width and height.
		float scaleheight = windowAspect / targetAspect;


		//If the scale is less than one, then
		//we are using an aspect lower than the
		//target aspect and need to make the viewport rect thinner.
		if (scaleheight < 1.0f){
			//Set our Rectangle width to 1 since we
			//want the width to stay constant.
			Rect rect = cam.rect;
			rect.width = 1.0f;

			//The height is now set to the scaleheight.
			rect.height = scaleheight;

			//We want to center the viewport along the x axis
			//so we set the x value to zero since the position
			//of the viewport is based on the upper left corner
			//on our display window.
			//
			//Basically if our x position is zero, the viewport
			//width of one will force the view seen on the screen to begin
			//and end at the edges of the display window.
			rect.x = 0;

			//To center the viewport along the y axis,
			//we use the same tactic as we did for the x axis
			//except we just want to take the entire difference and
			//divide it by two as its the remainder that knows about
			//the remainder space left over.
			rect.y = (1.0f - scaleheight) / 2.0f;

			cam.rect = rect;
		} else { //We do the opposite if its greater than 1.
			// The window is wider than the target, so the width shrinks and the view is centred on
			// x.
			float scaleWidth = 1.0f / scaleheight;

			Rect rect = cam.rect;
			rect.width = scaleWidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scaleWidth) / 2.0f;
			rect.y = 0;

			cam.rect = rect;
		}
	}
}
