/*
 * Fits the camera's viewport to a 16:9 area once, at Start, by adding bars top and bottom or left
 * and right; later screen size changes are not picked up.
 */
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Core;
using UnityEngine;
using UnityEngine.UI;

public class ControllingCameraAspectScript : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// set the desired aspect ratio (the values in this example are
		// hard-coded for 16:9, but you could make them into public
		// variables instead so you can set them at design time)
		float targetaspect = 16.0f / 9.0f;
		
		// determine the game window's current aspect ratio
		float windowaspect = (float)Screen.width / (float)Screen.height;
		
		// current viewport height should be scaled by this amount
		float scaleheight = windowaspect / targetaspect;
		
		// obtain camera component so we can modify its viewport
		Camera camera = GetComponent<Camera>();
		
		// if scaled height is less than current height, add letterbox
		if (scaleheight < 1.0f)
		{  
			// Example: 1024x768 gives 1.333 / 1.778 = 0.75, so the view is 0.75 high and starts at
			// y 0.125.
			Rect rect = camera.rect;
			
			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			rect.y = (1.0f - scaleheight) / 2.0f;
			
			camera.rect = rect;
		}
		else // add pillarbox
		{
			// Example: 2560x1080 gives 2.370 / 1.778 = 1.333, so the width is 0.75 and x is 0.125.
			float scalewidth = 1.0f / scaleheight;
			
			Rect rect = camera.rect;
			
			rect.width = scalewidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scalewidth) / 2.0f;
			rect.y = 0;
			
			camera.rect = rect;
		}
	}
}
