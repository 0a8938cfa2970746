/*
 * Once Active, a projectile fades out over the last second of its Duration and destroys itself
 * when Duration is exceeded or when it touches a Ground-tagged collider.
 */
using UnityEngine;
public class Projectile : MonoBehaviour {

	public bool				Active = false;
	public float			Duration = 1;
	private float			TimeSinceActive = 0;
	private bool			IsTouchingGround = false;
	private Color			BaseColor;
	
	// Use this for initialization
	void Start () {
		SpriteRenderer SpriteRendererComp = (gameObject.renderer) as SpriteRenderer;
    	BaseColor = SpriteRendererComp.color;
	}
	
	void FixedUpdate () {
		
		float delta = Time.fixedDeltaTime;
		
		if (Active == true)
		{
			if (TimeSinceActive > Duration || IsTouchingGround)
			{
				Destroy(gameObject);
			}
			
			Color NewCol = BaseColor;
			// The alpha factor stays at 1 until one second before Duration, then falls linearly to
			// 0 at Duration.
			NewCol.a *= 1f - Mathf.Clamp01(TimeSinceActive - Duration + 1f);
			SpriteRenderer SpriteRendererComp = (gameObject.renderer) as SpriteRenderer;
			SpriteRendererComp.color = NewCol;
			
			TimeSinceActive += delta;
		}
		// Cleared every step so that only the latest OnTriggerStay2D contacts count.
		IsTouchingGround = false;
	}
	
	void OnTriggerStay2D(Collider2D coll)
	{
	    if (coll.gameObject.tag == "Ground")
	    {
	    	IsTouchingGround = true;
	    }
	}
}
