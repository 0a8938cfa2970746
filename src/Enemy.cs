/*
 * Drives one enemy each physics step: it mirrors IsActive into the animator, rigidbody and
 * collider, and does nothing more while inactive. Once active, it applies damage gathered from
 * Weapon contacts or the character's BombTimer, pushes itself with random impulses, fires
 * projectile patterns if it is a shooter, and tints and fades its sprite. The timers advance at
 * the end of each active step, so values set in a step take effect from the next one.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

	public float	TotalLife = 100f;
	private float	Life = 100f;
	private float NextShootTime = 2f;
	/// <summary>
	/// Large starting values mean "long ago", so the first hit is not blocked by the hit window and
	/// the death fade has not begun.
	/// </summary>
	private float TouchedTime = 10000f;
	private float DeadTime = 10000f;
	private MainCharac Charac;
	private Animator	Anim;
	public bool			IsShooter;
	public GameObject	Projectile;
	/// <summary>
	/// Holds the largest damage reported since the last active step; it is cleared every active
	/// step.
	/// </summary>
	private float		TouchedDamage;
	private bool		IsDead;
	
	public bool			IsBoss;
	public GameObject	Goal;
	public int			BasePattern;
	public	bool		IsActive;
	
	private float		ActiveTime;
	private float		NextMoveTime;
	private bool		IsTouched;
	
	private PolygonCollider2D	BossCol;
	private CircleCollider2D	EneCol;
	
	void Start () {
		Life = TotalLife;
		Anim = GetComponent<Animator>();
		BossCol = GetComponent<PolygonCollider2D>();
		EneCol = GetComponent<CircleCollider2D>();
		
		// Without a prefab, CreateProj has nothing to spawn, so the enemy only moves.
		if (Projectile == null)
		{
			IsShooter = false;
		}
	}
	
	void CreateProj(float Duration, float ProjStrengh, Vector2 Direction)
	{
		GameObject ProjectileInstance = Instantiate(Projectile, transform.position, Quaternion.identity) as GameObject;
		ProjectileInstance.tag = "Projectile";
		Projectile ProjectileComp = ProjectileInstance.GetComponent<Projectile>();
		ProjectileComp.Active = true;
		ProjectileComp.Duration = Duration;
		Rigidbody2D ProjectileRigid = ProjectileInstance.GetComponent<Rigidbody2D>();
		ProjectileRigid.AddForce(Direction*ProjStrengh);
	}
	
	void FixedUpdate () {
		float delta = Time.fixedDeltaTime;
		
		Anim.SetBool("IsActive", IsActive);
		if (IsActive)
		{
			rigidbody2D.WakeUp();
		}
		else
		{
			rigidbody2D.Sleep();
		}
		
		if (IsBoss && BossCol != null)
		{
			// ActiveTime grows only while active, so a boss has no collider for its first 2 active
			// seconds (its fade-in) or after death.
			if (ActiveTime < 2f || IsDead)
			{
				BossCol.enabled = false;
			}
			else
			{	
				BossCol.enabled = IsActive;
			}
		}
		if (!IsBoss && EneCol != null)
		{
			if (IsDead)
			{
				EneCol.enabled = false;
			}
		}
		
		// Inactive enemies stop here with frozen timers; bosses are also made fully transparent.
		if (IsActive == false)
		{
			if (IsBoss)
			{
				SpriteRenderer BossRendererComp = (gameObject.renderer) as SpriteRenderer;
		        BossRendererComp.color = new Color(1f, 1f, 1f, 0f);
			}		
			return;
		}
		
		if (Charac == null)
		{
			// The character is found by object name once and then cached.
			Charac = GameObject.Find("MainCharac").GetComponent<MainCharac>();
		}
		
		if (Charac.BombTimer > 0)
		{
			IsTouched = true;
			TouchedDamage = Mathf.Max(TouchedDamage, 30f);
		}
		float AnimTime = 0.6f;
		// Damage lands at most once per 0.6 s; at 30 per hit, a 100-life enemy dies on the fourth
		// spaced hit.
		if (IsTouched && TouchedTime > AnimTime)
		{
			Life -= TouchedDamage;
			if (Life <= 0)
			{
				IsDead = true;
				DeadTime = 0f;
				rigidbody2D.gravityScale = 1;
				Anim.SetBool("IsDead", true);
			}
			TouchedTime = 0f;
		}
		// Contacts reported inside the hit window are dropped, not queued.
		TouchedDamage = 0f;
		IsTouched = false;
		
		if (IsDead == false)
		{
			Vector3 ToCharac = Charac.transform.position - transform.position;
			float dist = ToCharac.magnitude;
			Vector3 CharacDir = ToCharac.normalized;
			
			if (NextMoveTime <= 0)
			{
				float Limit = 0f;
				if (IsShooter)
				{
					Limit = 3f;
				}
				else
				{
					// Liner rises from 0 at distance 3 to 1 at distance 6; at distance 4.5 it is
					// 0.5, so Limit is 5.
					float Liner = Mathf.Clamp01((dist - 3f) / 3f);
					Limit = 10f * Liner;
				}
				
				Vector3 Offset = new Vector3(Random.Range(-Limit, Limit), Random.Range(-Limit, Limit), 0);
				
				// Melee enemies always close in; shooters approach beyond 7, retreat inside 3, and
				// only jitter in between.
				float Side = 1f;
				if (IsShooter)
				{
					Side = 0.0f;
					if (dist > 7f)
					{
						Side = 1f;
					}
					else if (dist < 3f)
					{
						Side = -1f;
					}
				}

				Vector3 MoveDir = ToCharac * Side + Offset;
				float MoveStrengh = 5f;
				if (IsBoss)
				{
					// Bosses steer toward Goal rather than the character, which requires Goal to
					// be assigned.
					MoveDir = Goal.transform.position - transform.position + Offset;
					MoveStrengh = 200f;
				}
				// After normalizing, the push always has magnitude MoveStrengh; Offset only bends
				// its direction.
				MoveDir.Normalize();
				
				rigidbody2D.AddForce(new Vector2(MoveDir.x*MoveStrengh, MoveDir.y*MoveStrengh));
				
				if (IsShooter)
				{
					NextMoveTime = Random.Range(0.6f, 0.4f);
				}
				else
				{
					NextMoveTime = Random.Range(0.2f, 0.7f);
				}
			}
			
			if (IsShooter && NextShootTime <= 0 && Charac.IsDead == false)
			{
				Vector2 Direction = new Vector2(CharacDir.x, CharacDir.y);
				float NextResetTime = 1.5f + Random.Range(0f, 1f);
								
				int Pattern = BasePattern;
				if (IsBoss)
				{
					// The integer Random.Range excludes its upper bound, so this picks pattern 0
					// to 3.
					Pattern = Random.Range(0, 4);
				}
				
				if (Pattern == 0)
				{
					CreateProj(5, 50, Direction);
					NextResetTime = 1f + Random.Range(0f, 0.5f);
				}
				else if (Pattern == 1)
				{
					for (int i = 0; i < 5; ++i)
					{
						Vector2 Offset = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
						CreateProj(5, 30, Direction + Offset*0.2f);
					}
				}
				else if (Pattern == 2)
				{
					for (int i = 0; i < 10; ++i)
					{
						Vector2 Offset = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
						CreateProj(1, 20, Direction + Offset*0.3f);
					}
				}
				else if (Pattern == 3)
				{
					for (int i = 0; i < 15; ++i)
					{
						// All 15 shots share one direction, with strengths from 30 to 100, so they
						// string out along a line.
						CreateProj(3, 30 + i * 5, Direction);
					}
				}

				NextShootTime = NextResetTime;
			}
		}
		else if (DeadTime >= 1f)
		{
			// Removal comes one second after death, when the alpha at 265 reaches zero.
			Destroy(gameObject);
		}
		
		Color CurCol = Color.white;
		float LifePercAlter = 1f - Life/TotalLife;
		Color Target = new Color(1f, 0f, 0f);
		// With Life 40 of 100, the colour lies 0.6 of the way from white to red.
		CurCol = Color.Lerp(CurCol, Target, 1f - Life/TotalLife);
		if (TouchedTime < AnimTime)
		{
			// Within 0.6 s of a hit, the sine runs two full cycles, so the sprite flashes around
			// its life-based tint.
			CurCol = Color.Lerp(Color.white, Target, Mathf.Clamp01(Mathf.Sin(TouchedTime/AnimTime*Mathf.PI*4f)*0.5f + LifePercAlter));
		}
		
		if (IsBoss)
		{
			CurCol.a = Mathf.Clamp01(ActiveTime/2f);
		}
		
		if (IsDead)
		{
			CurCol.a = 1f - Mathf.Clamp01(DeadTime);
		}
		
		SpriteRenderer SpriteRendererComp = (gameObject.renderer) as SpriteRenderer;
        SpriteRendererComp.color = CurCol;
        
		NextMoveTime -= delta;
		NextShootTime -= delta;
		TouchedTime += delta;
		DeadTime += delta;
		ActiveTime += delta;
	}	

	void OnCollisionStay2D(Collision2D coll)
	{
	    // Only Weapon-tagged contacts hurt, such as the end links built by Chain.
	    if (coll.gameObject.tag == "Weapon")
	    {
	    	IsTouched = true;
			TouchedDamage = Mathf.Max(TouchedDamage, 30f);
	    }	
	}
}
