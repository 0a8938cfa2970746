using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks a group of enemies complete once none remain or AutofinishTime has passed since Activate,
/// which also turns every enemy in the group on.
/// </summary>
public class Stage : MonoBehaviour {

	public List<GameObject>		Enemies;
	public bool					IsActive = false;
	public bool					IsComplete = false;
	private float				ActiveTime = 0;
	public	float				AutofinishTime = 20f;
	public bool					CanAutofinish = true;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate()
	{
		float delta = Time.fixedDeltaTime;
		int Remain = 0;
		for (int i = 0; i < Enemies.Count; ++i)
		{
			GameObject CurEnemy = Enemies[i];
			// Destroyed enemies compare equal to null in Unity and are not counted, so an empty
			// list is complete at once, even before activation.
			Enemy CurEnemyComp = (CurEnemy != null? CurEnemy.GetComponent<Enemy>():null);
			if (CurEnemyComp != null)
			{
				++ Remain;
			}
		}
		
		if (Remain == 0)
		{
			IsComplete = true;
		}
		
		if (CanAutofinish && IsActive)
		{
			if (ActiveTime > AutofinishTime)
			{
				IsComplete = true;
			}
			else
			{
				ActiveTime += delta;
			}
		}
		
	}
	
	public void Activate () {
		IsActive = true;
		for (int i = 0; i < Enemies.Count; ++i)
		{
			GameObject CurEnemy = Enemies[i];
			Enemy CurEnemyComp = (CurEnemy != null? CurEnemy.GetComponent<Enemy>():null);
			if (CurEnemyComp != null)
			{
				CurEnemyComp.IsActive = true;
			}
		}
	}
}
