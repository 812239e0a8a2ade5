/*
 * Stretches the object's Y scale with the screen's aspect ratio, based on the Y/X ratio captured
 * at Start.
 */
using UnityEngine;

public class FixRatio : MonoBehaviour
{
	float originalRatio;
	float originalY;
	
	void Start()
	{
		originalRatio = transform.localScale.y/transform.localScale.x;
		originalY = transform.localScale.y;
	}
	
	int frameCount = 0;
	
	void Update()
	{
		if( frameCount%5 == 0 )
		{
			float newRatio = (float)Screen.width / (float)Screen.height;
			// E.g. y 2 and x 1 (ratio 2) on a 16:9 screen gives (2/2)*1.78, about 1.78; Z is
			// forced to 1.
			float newHeight = (originalY/originalRatio) * newRatio;
			
			transform.localScale = new Vector3(transform.localScale.x, newHeight, 1.0f );
		}
	}
}
