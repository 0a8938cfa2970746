/*
 * Controls the player character on fixed steps: GameLoop first applies pending damage, tints the
 * sprites, resizes the life bars and runs down the bomb and shield timers; Motion then turns
 * arrow, Space and Return keys into forces. Chain builds a string of rigidbodies joined by
 * DistanceJoint2D, with each link turned toward the next by ChainAlign and a Weapon-tagged
 * collider on its last link. Chains hang from the hand object ChainLink or from another chain's
 * end. Contact callbacks set touch and ground flags that the next step reads and clears. Enemy
 * reads the public BombTimer and IsDead.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chain
{
	public GameObject			Parent;
	/// <summary>
	/// The links run in order outward from Parent, so the last one is the chain's end.
	/// </summary>
	private List<GameObject>	Links;
	public bool					IsTerminal = false;
	
	public Chain(int NumElem, GameObject InParent,	Sprite ChainSprite, Sprite EndSprite)
	{
		Links = new List<GameObject>();
		Parent = InParent;
		
		// Each new link is jointed to the one before it, and the first to InParent.
		GameObject curParent = InParent;
		for (int i = 0; i < NumElem; ++i)
		{
			// With NumElem 0 the list stays empty and GetEnd throws.
			bool IsEnd = (i == NumElem-1);
			GameObject ChainLink = new GameObject("Chain_"+i);
			float Rand = 0.1f;
			ChainLink.transform.position = InParent.transform.position + new Vector3(Random.Range(-Rand, Rand), Random.Range(-Rand, Rand), -i*0.1f+Random.Range(0.01f, 0.02f));
			
			float Scale = !IsEnd?0.5f:0.8f;
			ChainLink.transform.localScale = new Vector3(Scale, Scale, 1);
			
			SpriteRenderer SpriteRendererComp = ChainLink.AddComponent("SpriteRenderer") as SpriteRenderer;
			SpriteRendererComp.sprite = !IsEnd?ChainSprite:EndSprite;
			
			Rigidbody2D	RigidComp = ChainLink.AddComponent("Rigidbody2D") as Rigidbody2D;
			RigidComp.mass = !IsEnd?0.01f:0.1f;
			
			DistanceJoint2D Joint = ChainLink.AddComponent("DistanceJoint2D") as DistanceJoint2D;
			// The links keep 0.3 apart, so an 8-link chain reaches about 2.4 units from its
			// parent.
			Joint.distance = 0.3f;
		    Joint.connectedBody = curParent.rigidbody2D;
		    
		    if (IsEnd)
		    {
		    	CircleCollider2D Col = ChainLink.AddComponent("CircleCollider2D") as CircleCollider2D;
		    	Col.radius = 0.47f;
		    	// Only the end link gets a collider, and its Weapon tag is what Enemy counts as a
		    	// hit.
		    	ChainLink.tag = "Weapon";
		    }

		    Links.Add(ChainLink);
		    curParent = ChainLink;
		}
		
		// Every link except the last is aimed at its successor; the end link keeps the rotation
		// physics gives it.
		for (int i = 0; i < Links.Count-1; ++i)
		{
			GameObject Link = Links[i];
			GameObject TargetLink = Links[i+1];
			ChainAlign Align = Link.AddComponent("ChainAlign") as ChainAlign;
			Align.OrientTo = TargetLink;
		}
	}
	
	/// <summary>
	/// Returns the outermost link, which ItemPicked uses as the root of a branching chain.
	/// </summary>
	public GameObject GetEnd()
	{
		return Links[Links.Count-1];
	}
	
}

public class MainCharac : MonoBehaviour {

	public Texture2D		ChainTex;
	public Texture2D		EndTex;
	public Texture2D		HandTex;
	
	public GameObject		LifeBar;
	public GameObject		LifeBarTotal;
	
	public GameObject		ShieldActor;
	
	private Animator		Anim;
	
	/// <summary>
	/// These flags hold the previous step's keys for press detection; LastEnter starts true, so
	/// Return held at load does not reload at once.
	/// </summary>
	private bool			LastEnter = true;
	private bool			LastUp = false;
	private bool			LastDown = false;
	private bool			LastLeft = false;
	private bool			LastRight = false;
	private bool			LastSpace = false;
	
	private float			LastJumpTime = 10000f;
	private float			LastJumpButtonTime = 10000f;
	private float			LastGroundTouchTime = 10000f;
	private bool			IsTouchingGround = false;
	private Vector2			DashDirection = new Vector2(0f, 0f);
	
	private float			LastLeftTime = 10000f;
	private float			LastRightTime = 10000f;
	
	private float			LastDownTime = 10000f;
	
	private float			LastSpaceTime = 10000f;
	
	private float			LastChainTime = 10000f;
	
	private bool			HasLeaveGround = false;
	
	/// <summary>
	/// The life bar shows Life/TotalLife, and the total bar shows TotalLife/BaseTotalLife.
	/// </summary>
	private float			TotalLife = 100f;
	private float			BaseTotalLife = 100f;
	private float			Life = 100f;
	private float			TouchedTime = 10000f;
	private float			DeadTime = 10000f;
	
    private Sprite 			ChainSprite;
	private Sprite 			EndSprite;
	private Sprite 			HandSprite;
	private List<Chain>		Chains;
	
	private GameObject		ChainLink;
	
	private float			HorWantVel = 0;
	
	private bool			IsTouched = false;
	private float			TouchedDamage;
	public bool				IsDead = false;
	
	public float			BombTimer = 0;
	
	public float			ShieldTimer = 0;
	
	void Start () {
	
		// Each sprite takes a 32x32 region at 32 pixels per unit, so it is one unit wide before
		// scaling.
		ChainSprite = Sprite.Create(ChainTex, new Rect(0, 0, 32, 32), new Vector2(0.5f,0.5f), 32);
		EndSprite = Sprite.Create(EndTex, new Rect(0, 0, 32, 32), new Vector2(0.5f,0.5f), 32);
		HandSprite = Sprite.Create(HandTex, new Rect(0, 0, 32, 32), new Vector2(0.5f,0.5f), 32);
		
		Anim = GetComponent<Animator>();
		
		// CreateChainLink needs HandSprite, and Chains must exist before AddChain, so this order
		// is required.
		CreateChainLink();
		
		Chains = new List<Chain>();
		
		Chain ChainInstance = AddChain(8, ChainLink);
		ChainInstance.IsTerminal = true;
		
	}
	
	void CreateChainLink()
	{
		ChainLink = new GameObject("ChainLink");
		ChainLink.transform.localPosition = transform.localPosition;
		ChainLink.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		
		SpriteRenderer SpriteRendererComp = ChainLink.AddComponent("SpriteRenderer") as SpriteRenderer;
		SpriteRendererComp.sprite = HandSprite;
		
		Rigidbody2D	RigidComp = ChainLink.AddComponent("Rigidbody2D") as Rigidbody2D;
		RigidComp.mass = 0.01f;
		
		DistanceJoint2D Joint = ChainLink.AddComponent("DistanceJoint2D") as DistanceJoint2D;
		Joint.distance = 0.1f;
	    // The hand stays 0.1 from the body and turns toward it.
	    Joint.connectedBody = rigidbody2D;

		ChainAlign Align = ChainLink.AddComponent("ChainAlign") as ChainAlign;
		Align.OrientTo = gameObject;
	}
	
	Chain AddChain(int NumElem, GameObject Parent)
	{
		Chain ChainInstance = new Chain(NumElem, Parent, ChainSprite, EndSprite);
		Chains.Add(ChainInstance);
		return ChainInstance;
	}
	
	void Update () {
		
	}
	
	
	void LifeUpdate()
	{
		float delta = Time.fixedDeltaTime;
		
		float AnimTime = 0.8f;
		// Damage lands at most once per 0.8 s and never while shielded, yet the flag is cleared
		// below anyway, so hits taken under the shield are discarded.
		if (IsTouched && TouchedTime > AnimTime && ShieldTimer <= 0f)
		{
			Life -= TouchedDamage;
			if (Life <= 0)
			{
				IsDead = true;
				DeadTime = 0;
			}
			
			TouchedTime = 0;
		}
		IsTouched = false;
		TouchedDamage = 0;
		
		Color CurCol = Color.white;
		float CharacLifePercAlter = 1-Life/TotalLife;
		Color Target = new Color(1f, 0f, 0f);
		CurCol = Color.Lerp(CurCol, Target, 1-Life/TotalLife);
		if (TouchedTime < AnimTime)
		{
			CurCol = Color.Lerp(Color.white, Target, Mathf.Clamp01(Mathf.Sin(TouchedTime/AnimTime*Mathf.PI*4f)*0.5f + CharacLifePercAlter));
		}

		SpriteRenderer SpriteRendererComp = (gameObject.renderer) as SpriteRenderer;
        SpriteRendererComp.color = CurCol;
        
        SpriteRenderer SpriteRendererCompChain = (ChainLink.renderer) as SpriteRenderer;
        SpriteRendererCompChain.color = CurCol;
        
        Vector3 ScaleRemain = LifeBar.transform.localScale;
        // At 25 of 100 life, the bar is scaled to 0.25 of its width.
        ScaleRemain.x = 1f - Mathf.Clamp01(CharacLifePercAlter);
        LifeBar.transform.localScale = ScaleRemain;
        
        Vector3 ScaleBase = LifeBarTotal.transform.localScale;
        ScaleBase.x = TotalLife/BaseTotalLife;
        LifeBarTotal.transform.localScale = ScaleBase;
		
		TouchedTime += delta;
		DeadTime += delta;
	}
	
	void GameLoop()
	{
		float delta = Time.fixedDeltaTime;
		
		LifeUpdate();
		
		LastChainTime += delta;
		
		// Both timers keep going below zero; they only need to be compared with zero.
		BombTimer -= delta;
		
		ShieldTimer -= delta;
		
		if (ShieldTimer > 0f)
		{
			ShieldActor.SetActive(true);
		}
		else
		{
			ShieldActor.SetActive(false);
		}
	}
	
	void Motion()
	{
		float delta = Time.fixedDeltaTime;
		
		bool Up = Input.GetKey(KeyCode.UpArrow);
		bool Down = Input.GetKey(KeyCode.DownArrow);
		bool Left = Input.GetKey(KeyCode.LeftArrow);
		bool Right = Input.GetKey(KeyCode.RightArrow);
		bool Space = Input.GetKey(KeyCode.Space);
		bool Enter = Input.GetKey(KeyCode.Return);
		
		if (Enter && LastEnter == false)
		{
			// Return reloads the scene on the press edge, even after death.
			Application.LoadLevel(Application.loadedLevelName);
		}
		
		if (IsDead)
		{
			Up = false;
			Down = false;
			Left = false;
			Right = false;
			Space = false;
		}
		
		if (Left == true && LastLeft == false)
		{
			// A fresh press starts the ramp at 0.05: speed is 400×0.05/0.2 = 100, and it reaches
			// 400 after another 0.15 s.
			LastLeftTime = 0.05f;
		}
		if (Right == true && LastRight == false)
		{
			LastRightTime = 0.05f;
		}
		
		float WantMoveTime = 0.2f;
		float InertiaDown = 1000f;
		
		// Holding both directions leaves HorWantVel unchanged.
		if (Left == true && Right == false)
		{
			HorWantVel = -400f * Mathf.Clamp01(LastLeftTime/WantMoveTime);
		}
		if (Right == true && Left == false)
		{
			HorWantVel = 400f * Mathf.Clamp01(LastRightTime/WantMoveTime);
		}
		// With no direction held, the speed decays by 1000 per second without passing zero, so 400
		// drops to 0 in 0.4 s.
		if (Left == false && Right == false)
		{
			if (HorWantVel > 0f)
			{
				HorWantVel -= InertiaDown*delta;
				if (HorWantVel < 0)
				{
					HorWantVel = 0f;
				}
			}
			
			if (HorWantVel < 0f)
			{
				HorWantVel += InertiaDown*delta;
				if (HorWantVel > 0)
				{
					HorWantVel = 0f;
				}
			}
		}
		
		float DashSpaceTime = 0.4f;
		// A dash needs a fresh press while airborne, at least 0.6 s (1.5×0.4) after the last one.
		if (Space && LastSpace == false && IsTouchingGround == false && LastSpaceTime > DashSpaceTime*1.5f)
		{
			LastSpaceTime = 0;
			DashDirection = new Vector2((!Left?0f:-1f) + (!Right?0f:1f), (!Down?0f:-1f) + (!Up?0f:1f));
			if (Left == false && Right == false && Up == false && Down == false)
			{
				// With no arrow held, the dash follows the current velocity; if that is zero,
				// normalizing gives zero and no force.
				DashDirection = new Vector2(rigidbody2D.velocity.x, rigidbody2D.velocity.y);
			}
		}
		if (LastSpaceTime < DashSpaceTime)
		{
			Vector2 ToAdd = DashDirection;
			ToAdd.Normalize();
			
			// For 0.4 s the force pushes the hand, which drags the body through its joint.
			ChainLink.rigidbody2D.AddForce(ToAdd*delta*800f);
		}

		
		float VelX = rigidbody2D.velocity.x;
		// The target speed is HorWantVel×delta: at delta 0.02 and 400, that is 8. For a body of
		// mass 1, force DiffHor/delta closes the gap in one step; from speed 3 that is 250.
		float DiffHor = HorWantVel*delta - VelX;
		Anim.SetFloat("HorVel", VelX);

		// This guards the division if the fixed step is zero.
		float MinDelta = Mathf.Max(delta, 0.001f);
		rigidbody2D.AddForce(new Vector2(DiffHor/MinDelta, 0));
		
		if (Down)
		{
			if (LastDownTime > 0.3f)
			{
				// The push happens at most once per 0.3 s and weakens with each chain; with 6
				// chains it is -170.
				rigidbody2D.AddForce(new Vector2(0, -350f + Chains.Count * 30f));
				LastDownTime = 0f;
			}
		}
		
		if (IsTouchingGround)
		{
			LastGroundTouchTime = 0;
		}
		
		bool Jump = false;
		
		if (Up && LastUp == false)
		{
			LastJumpButtonTime = 0f;
		}
		
		// A jump is allowed within 0.1 s after leaving the ground and within 0.1 s of the press.
		if (IsTouchingGround || LastGroundTouchTime < 0.1f)
		{
			if (LastJumpButtonTime < 0.1f)
			{
				// Until the body has been airborne, a new jump waits one second, so a grounded
				// body cannot jump on every step.
				if (HasLeaveGround || LastJumpTime > 1f)
				{
					Jump = true;
					// The buffered press and the ground grace are used up so one press yields one
					// jump.
					LastJumpButtonTime = 10000f;
					LastGroundTouchTime = 10000f;
				}
			}
		}

		if (Jump)
		{
			// The jump force grows with the number of chains: 550 with one.
			rigidbody2D.AddForce(new Vector2(0, (500f + Chains.Count * 50f)));
			LastJumpTime = 0;
			HasLeaveGround = false;
		}
		if (IsTouchingGround == false)
		{
			HasLeaveGround = true;
		}
		
		
		
		LastJumpButtonTime += delta;
		LastJumpTime += delta;
		
		LastLeftTime += delta;
		LastRightTime += delta;
		
		LastGroundTouchTime += delta;
		
		LastSpaceTime += delta;
		
		LastDownTime += delta;
		
		LastUp = Up;
		LastDown = Down;
		LastLeft = Left;
		LastRight = Right;
		LastSpace = Space;
		LastEnter = Enter;
		
		// The ground flag must be reported again by OnCollisionStay2D before each step.
		IsTouchingGround = false;
	}
	
	void FixedUpdate () {
		
		// Damage and death are settled before input is read, so a character killed this step
		// already gets no movement input.
		GameLoop();
		
		Motion();
	}
	
	/// <summary>
	/// Dead characters and inactive items are ignored; otherwise the item is picked before its
	/// effect applies.
	/// </summary>
	void ItemPicked(Item CurItem)
	{
		if (IsDead)
		{
			return;
		}
		
		if (CurItem.ActiveNow == false)
		{
			return;
		}
		
		CurItem.Pick();
		
		if (CurItem.Type == ItemType.Heal)
		{
			Life += 30f;
			if (Life > TotalLife)
			{
				Life = TotalLife;
			}
		}
		else if (CurItem.Type == ItemType.FullHeal)
		{
			Life = TotalLife;
		}
		else if (CurItem.Type == ItemType.NewChain)
		{
			// This hangs a new 8-link chain from the hand, up to 6 chains in all.
			if (Chains.Count < 6)
			{
				Chain ChainInstance = AddChain(8, ChainLink);
				ChainInstance.IsTerminal = true;
			}
		}
		else if (CurItem.Type == ItemType.MultiChain)
		{
			if (Chains.Count < 15 && Chains.Count >= 1)
			{
				// The integer Random.Range excludes Chains.Count, so the index is always valid;
				// the new chain branches from that chain's end, up to 15 chains in all.
				int StartPoint = Random.Range(0, Chains.Count);
				Chain ChainInstance = AddChain(8, Chains[StartPoint].GetEnd());
				ChainInstance.IsTerminal = true;
			}
		}
		else if (CurItem.Type == ItemType.Bomb)
		{
			BombTimer = 1f;
		}
		else if (CurItem.Type == ItemType.Shield)
		{
			ShieldTimer = 10f;
		}
	}
	
	void OnTriggerStay2D(Collider2D coll)
	{
	    // Projectiles arrive as triggers (5 damage) and enemies as collisions (15); the maximum is
	    // kept, so the strongest hit in a step counts.
	    if (coll.gameObject.tag == "Projectile")
	    {
	    	IsTouched = true;
	    	TouchedDamage = Mathf.Max(TouchedDamage, 5f);
	    }
	    else if (coll.gameObject.tag == "Item")
	    {
	    	Item CurItem = coll.gameObject.GetComponent<Item>();
	    	ItemPicked(CurItem);
	    }
	}
	
	void OnCollisionStay2D(Collision2D coll)
	{
	    if (coll.gameObject.tag == "Ground")
	    {
	    	IsTouchingGround = true;
	    }
	    else if (coll.gameObject.tag == "Enemy")
	    {
			IsTouched = true;
			TouchedDamage = Mathf.Max(TouchedDamage, 15f);
	    }
	}

}
