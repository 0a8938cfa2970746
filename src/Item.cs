/*
 * Items cycle between inactive and active on a countdown timer and show their state through sprite
 * transparency. Pick restarts the countdown, and when DeactivateWhenPicked is set the item stays
 * inactive for as long as HasBeenPicked remains set.
 */
using UnityEngine;

public enum ItemType
{
  	Heal,
  	FullHeal,
  	NewChain,
  	MultiChain,
  	Bomb,
  	Shield
};

public class Item : MonoBehaviour {

	public ItemType		Type;
	public bool			CanBeActive;
	public bool			ActiveNow;
	private float		NextActivation = 0;
	public float		ActivateDuration = 6f;
	public float		WaitDuration = 10f;
		
	public bool			HasBeenPicked;
	public bool			DeactivateWhenPicked;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void Pick()
	{
		ActiveNow = false;
		HasBeenPicked = true;
		NextActivation = WaitDuration;
	}
	
	void Update () {
		float delta = Time.fixedDeltaTime;
		
		bool IsPicked = HasBeenPicked && DeactivateWhenPicked;
		if (CanBeActive && IsPicked == false)
		{
			if (NextActivation <= 0)
			{
				ActiveNow = false;
				// For example, with WaitDuration 10 the countdown restarts somewhere between 10
				// and 13 seconds. With ActivateDuration 6, the item then waits 4 to 7 seconds
				// before becoming active for its final 6 seconds.
				NextActivation = WaitDuration + Random.Range(0f, WaitDuration*0.3f);
			}
			else if (NextActivation <= ActivateDuration)
			{
				ActiveNow = true;
			}
		}
		else
		{
			ActiveNow = false;
		}
		NextActivation -= delta;
		
		SpriteRenderer SpriteRendererComp = (gameObject.renderer) as SpriteRenderer;
		Color Col = SpriteRendererComp.color;
		Col.a = 0.2f;
		
		Color InvCol = SpriteRendererComp.color;
		InvCol.a = 0f;
		
		Color BaseCol = SpriteRendererComp.color;
		BaseCol.a = 1f;
		
		// Inactive items are drawn at 0.2 alpha and active ones at full alpha.
		SpriteRendererComp.color = ActiveNow?(!IsPicked?BaseCol:InvCol):Col;
	}
}
