using UnityEngine;

public class ChainAlign : MonoBehaviour {
	
	public GameObject	OrientTo;
	
	// Use this for initialization
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (OrientTo != null)
		{
		    Vector3 direction = OrientTo.transform.position - transform.position;
	    	float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	    	Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
	    	transform.rotation = q;
		}
	}
}
