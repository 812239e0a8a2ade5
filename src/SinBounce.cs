using UnityEngine;

public class SinBounce : MonoBehaviour {
	public bool doPos = true;
	public bool absPos = false;
	public float positionPerdiod = 1.0f;

	public bool flipPos = false;

	//scale has its own settings....
	public bool doScale = false;
	public float scalePeriod = 1.0f;
	
	public Vector3 initialAxis = Vector3.up;
	
	Vector3 initialPosition;
	Vector3 initialScale;
	// Use this for initialization
	void Start () {
	initialPosition = transform.position;
	initialScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(doPos)
		{
			// positionPerdiod acts as radians per second, so 1.0 gives a cycle of about 6.28 s.
			// absPos folds t into 0..1; flipPos turns it the other way.
			float t = Mathf.Sin(Time.time * positionPerdiod);
			
			if(absPos)
				t = Mathf.Abs(t);
			if(flipPos)
				t = -t;
			
			transform.position = initialPosition + t * initialAxis;
		}
		
		if(doScale)
		{
			float t = Mathf.Sin(Time.time * scalePeriod);
			
			if(absPos)
				t = Mathf.Abs(t);
			if(flipPos)
				t = -t;
			
			// The scale offset also uses initialAxis; with Vector3.up only Y scale changes, by up
			// to ±1.
			transform.localScale = initialScale + t * initialAxis;
		}
	}
}
