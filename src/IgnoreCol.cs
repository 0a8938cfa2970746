using UnityEngine;
using System.Collections.Generic;
public class IgnoreCol : MonoBehaviour {

	public List<GameObject>	Objs;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
