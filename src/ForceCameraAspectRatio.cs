/*
 * Letterboxes or pillarboxes this camera into a centred 16:9 viewport once, at Awake.
 */
using UnityEngine;


public class ForceCameraAspectRatio : MonoBehaviour
{
	private void Awake()
	{
		float designedAspectRatio = 16.0f/9.0f; //We want a 16/9 aspect ratio.
		float currentAspectRatio = ((float)Screen.width)/((float)Screen.height);
		float heightScale = currentAspectRatio / designedAspectRatio;
		
		Camera camera = this.GetComponent<Camera>();
		// For example, 1920x1200 gives heightScale 0.9, height 0.9 and y 0.05, while 2560x1080
		// gives width 0.75 and x 0.125.
		if (heightScale < 1.0f){
			Rect rect = camera.rect;
			
			rect.width = 1.0f;
			rect.height = heightScale;
			rect.x = 0;
			rect.y = (1-heightScale)/2;
			
			camera.rect = rect;
		}else{
			float widthScale = 1f/heightScale;
			
			Rect rect = camera.rect;
			
			rect.width = widthScale;
			rect.height = 1.0f;
			rect.x = (1 - widthScale)/2;
			rect.y = 0;
			
			camera.rect = rect;
		}
	}
}
