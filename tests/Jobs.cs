/*
 * Drives the game through Application.Step under xUnit, with each test checking one rule of play.
 * Game's constructor loads a fresh level through Level.Load. Its helpers step the frame loop for a
 * span of time with chosen keys held, read life, colours and tagged objects, and place objects so
 * they touch. Tests change static state such as Input.Held and the level's objects, and parallel
 * runs are turned off for the assembly. Jobs covers the stage sequence, movement, the chain,
 * items, enemies and shots.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a freshly loaded level, as play/ builds it.
public abstract class Game
{
	protected Game()
	{
		Level.Load();
	}

	protected static void Run(float Seconds, params KeyCode[] Keys)
	{
		// Replacing the set means keys stay held only for this call, so a Run with no keys
		// releases all of them.
		Input.Held = new HashSet<KeyCode>(Keys);
		// Subtracting 0.5 rounds the step count to the nearest whole: for Run(0.06f), 3 − 0.5 =
		// 2.5, so i takes 0, 1 and 2 for three steps even if the division lands just under or over
		// 3; Run(0.02f) is exactly one step.
		for (int i = 0; i < Seconds / Time.fixedDeltaTime - 0.5f; ++i)
		{
			Application.Step();
		}
	}

	protected static MainCharac Charac
	{
		get { return Level.Charac; }
	}

	protected static float Life
	{
		// A bar scale of 0.85 reads as a life of 85.
		get { return Charac.LifeBar.transform.localScale.x * 100; }
	}

	protected static GameObject[] Tagged(string Tag)
	{
		return GameObject.FindGameObjectsWithTag(Tag);
	}

	protected static Color ColorOf(Component Comp)
	{
		return ((SpriteRenderer)Comp.renderer).color;
	}

	protected static float OverAlpha
	{
		get { return ColorOf(Level.Missions.Over.GetComponent<SpriteRenderer>()).a; }
	}

	protected static Enemy Foe(int StageIndex, int EnemyIndex = 0)
	{
		return Level.Missions.Stages[StageIndex].Enemies[EnemyIndex].GetComponent<Enemy>();
	}

	protected static Item ItemOf(ItemType Type)
	{
		return Tagged("Item").Select(O => O.GetComponent<Item>()).First(I => I.Type == Type);
	}

	// Makes the item active from its second frame on and lays it on the character.
	protected static void Pick(ItemType Type)
	{
		Item Picked = ItemOf(Type);
		Picked.ActivateDuration = 100;
		Picked.transform.position = Charac.transform.position;
		// Three steps.
		Run(0.06f);
	}

	// Activates the stage, lets the character hang its chain, and hands back the weapon.
	protected static Rigidbody2D ActivateStage(int StageIndex)
	{
		Level.Missions.Stages[StageIndex].Activate();
		Run(0.04f);
		// Two steps have run, and the first object tagged Weapon is returned.
		return Tagged("Weapon")[0].rigidbody2D;
	}

	// Lays the object on the target before every step, so that they touch throughout.
	protected static void Hold(Component Held, Component Target, float Seconds)
	{
		for (int i = 0; i < Seconds / Time.fixedDeltaTime - 0.5f; ++i)
		{
			// Each pass places the object, then runs one step, so Seconds of 0.5 give 25 steps of
			// contact.
			Held.transform.position = Target.transform.position + new Vector3(0.8f, 0, 0);
			Run(0.02f);
		}
	}

	// The highest the character reaches in the next 2.5 s.
	protected static float Peak()
	{
		// Top starts at zero, so a character that never rises above zero gives 0.
		float Top = 0;
		// 125 steps of 0.02 s make the 2.5 s.
		for (int i = 0; i < 125; ++i)
		{
			Run(0.02f);
			Top = Mathf.Max(Top, Charac.transform.position.y);
		}
		return Top;
	}
}

public class Jobs : Game
{
	[Fact]
	public void TitleFadesThenStagesFollowEachOtherToVictory()
	{
		Missions Missions = Level.Missions;
		// Empties each stage's enemy list, so the timings below run with no enemies present.
		Missions.Stages.ForEach(S => S.Enemies.Clear());
		Run(2.5f);
		Assert.True(Missions.Over.activeSelf && Missions.BlueCave.activeSelf);
		Assert.Equal(0.5f, OverAlpha, 1);

		// Times add up from the load, so the checks fall at 2.5, 5.1, 10.1, 20.3 and 25.8 s.
		Run(2.6f);
		Assert.True(Missions.Stages[0].IsActive && !Missions.Stages[1].IsActive);
		Assert.False(Missions.Over.activeSelf || Missions.BlueCave.activeSelf);
		Run(5);
		Assert.True(Missions.Stages[1].IsActive && !Missions.Stages[2].IsActive);
		Run(10.2f);
		Assert.True(Missions.Stages[2].IsActive && Missions.Victory.activeSelf && Missions.Over.activeSelf);
		Run(5.5f);
		Assert.Equal(0.8f, OverAlpha, 2);
	}

	[Fact]
	public void StageWakesItsEnemiesAndIsCompleteWhenNoneIsLeft()
	{
		Stage First = Level.Missions.Stages[0];
		Run(4.9f);
		Assert.False(Foe(0).IsActive);
		Run(0.3f);
		Assert.True(Foe(0).IsActive && Foe(0, 1).IsActive);
		Assert.False(First.IsComplete);

		First.Enemies.ForEach(Object.Destroy);
		// Two steps pass before completion is checked.
		Run(0.04f);
		Assert.True(First.IsComplete);

		Run(16);
		Level.Missions.Stages[1].Enemies.ForEach(Object.Destroy);
		Run(5.5f);
		Assert.True(Level.Missions.Stages[2].IsActive);
		Assert.False(Level.Missions.Stages[2].IsComplete);
	}

	[Fact]
	public void AtLifeZeroTheCharacterIsDeadStillAndShownDead()
	{
		// 6.5 s of contact allows touches at 0, 0.8, … 6.4 s, and seven touches at fifteen would
		// already pass 100, yet life is expected to stop at exactly zero.
		Hold(Foe(1), Charac, 6.5f);
		Assert.Equal(0, Life);
		Assert.True(Charac.IsDead && Level.Missions.Death.activeSelf && Level.Missions.Over.activeSelf);

		Vector3 Before = Charac.transform.position;
		// While dead, held keys must move the character less than 0.5.
		Run(1, KeyCode.LeftArrow, KeyCode.UpArrow);
		Assert.True((Charac.transform.position - Before).magnitude < 0.5f);
		Assert.InRange(OverAlpha, 0.2f, 0.6f);
	}

	[Fact]
	public void ReturnReloadsTheLevel()
	{
		MainCharac Old = Charac;
		Run(0.5f, KeyCode.RightArrow);
		Run(0.04f, KeyCode.Return);
		// A destroyed Unity object compares equal to null, so the old character is gone while
		// Level.Charac holds a new one.
		Assert.True(Old == null && Charac != null);
		// Step sets timeSinceLevelLoad to zero when it applies the pending level, so a value under
		// 0.1 means the reload happened within these two steps.
		Assert.True(Charac.transform.position.x < 0.5f && Time.timeSinceLevelLoad < 0.1f);
		Assert.True(Level.Missions.BlueCave.activeSelf);
	}

	[Fact]
	public void WalkingReachesAboutEightAndRunsDown()
	{
		Rigidbody2D Body = Charac.rigidbody2D;
		Run(0.2f, KeyCode.RightArrow);
		Assert.InRange(Body.velocity.x, 7.5f, 8.5f);
		Assert.InRange(Charac.GetComponent<Animator>().GetFloat("HorVel"), 7f, 8.5f);
		Run(0.2f);
		// After the key is released, the speed falls from about 8 to between 3 and 5 within ten
		// steps.
		Assert.InRange(Body.velocity.x, 3, 5);
		Run(1);
		Assert.InRange(Body.velocity.x, -0.5f, 0.5f);
	}

	[Fact]
	public void UpOnTheGroundJumps()
	{
		Run(0.5f);
		Run(0.02f, KeyCode.UpArrow);
		Assert.InRange(Peak(), 2.5f, 4);
		// After Peak's 2.5 s the character is back at a height of 0.5, to one decimal.
		Assert.Equal(0.5f, Charac.transform.position.y, 1);
	}

	[Fact]
	public void DownPushesDownOnceEveryThreeTenths()
	{
		Run(0.02f, KeyCode.UpArrow);
		Run(0.1f);
		Rigidbody2D Body = Charac.rigidbody2D;
		float Before = Body.velocity.y;
		Run(0.02f, KeyCode.DownArrow);
		Assert.True(Body.velocity.y < Before - 2.5f);

		Before = Body.velocity.y;
		Run(0.04f, KeyCode.DownArrow);
		// Two more steps with Down held take off less than 1, so the push is not repeated within
		// 0.3 s.
		Assert.True(Body.velocity.y > Before - 1);
	}

	[Fact]
	public void SpaceInTheAirDashesTheHandAndCarriesTheCharacter()
	{
		Run(0.5f);
		Run(0.02f, KeyCode.UpArrow);
		Run(0.2f);
		float Before = Charac.transform.position.y;
		Run(0.4f, KeyCode.Space);
		Assert.True(Charac.transform.position.y - Before > 1.6f);
	}

	[Fact]
	public void TheHandHangsOneChainOfEightLinksEndingInTheWeapon()
	{
		Run(0.5f);
		GameObject Hand = GameObject.Find("ChainLink");
		GameObject Weapon = Tagged("Weapon").Single();
		// Links are named Chain_0 to Chain_7, which makes the weapon the eighth.
		Assert.Equal("Chain_7", Weapon.name);
		Assert.NotNull(Weapon.GetComponent<CircleCollider2D>());
		Assert.True((Hand.transform.position - Charac.transform.position).magnitude < 0.2f);

		GameObject Link = GameObject.Find("Chain_6");
		Assert.Equal(Weapon, Link.GetComponent<ChainAlign>().OrientTo);
		Vector3 Direction = Weapon.transform.position - Link.transform.position;
		Quaternion Rotation = Link.transform.rotation;
		// For a rotation θ about z, z = sin(θ/2) and w = cos(θ/2), so 2·atan2(z, w) gives θ back,
		// and it must match the link-to-weapon direction to two decimals.
		Assert.Equal(Mathf.Atan2(Direction.y, Direction.x), 2 * Mathf.Atan2(Rotation.z, Rotation.w), 2);
	}

	[Fact]
	public void EnemyTouchCostsFifteenAtMostOnceEveryEightTenths()
	{
		Hold(Foe(1), Charac, 0.5f);
		// 25 steps allow one touch: 100 − 15 = 85.
		Assert.Equal(85, Life, 1);
		Assert.True(ColorOf(Charac).g < 1);
		Assert.Equal(ColorOf(Charac), ColorOf(GameObject.Find("ChainLink").GetComponent<SpriteRenderer>()));
		Hold(Foe(1), Charac, 0.4f);
		// The total of 0.9 s passes 0.8, so a second touch gives 70.
		Assert.Equal(70, Life, 1);
	}

	[Fact]
	public void PickedItemsTakeEffect()
	{
		Pick(ItemType.NewChain);
		Pick(ItemType.MultiChain);
		Assert.Equal(3, Tagged("Weapon").Length);
		Pick(ItemType.Shield);
		Assert.True(Charac.ShieldTimer > 9 && Charac.ShieldActor.activeSelf);
		Pick(ItemType.Bomb);
		Assert.True(Charac.BombTimer > 0.9f);
		// Ten more seconds outlast a shield timer that was just above 9.
		Run(10);
		Assert.False(Charac.ShieldActor.activeSelf);
	}

	[Fact]
	public void ItemsComeAndGoByCycle()
	{
		Item Heal = ItemOf(ItemType.Heal);
		Item FullHeal = ItemOf(ItemType.FullHeal);
		// Only Heal has DeactivateWhenPicked cleared, and only Heal is active again at the end.
		Heal.DeactivateWhenPicked = false;
		// At 3.9 s both items are inactive and Heal is drawn at alpha 0.2. By 7.1 s both are
		// active at full alpha.
		Run(3.9f);
		Assert.False(Heal.ActiveNow);
		Assert.Equal(0.2f, ColorOf(Heal).a);
		Run(3.2f);
		Assert.True(Heal.ActiveNow && FullHeal.ActiveNow);
		Assert.Equal(1, ColorOf(Heal).a);

		Heal.transform.position = FullHeal.transform.position = Charac.transform.position;
		Run(0.04f);
		// After two steps on the character, both items are moved far off to x = 50 so they are not
		// picked again.
		Heal.transform.position = FullHeal.transform.position = new Vector3(50, 0.5f, 0);
		Run(3.9f);
		Assert.True(Heal.HasBeenPicked && !Heal.ActiveNow && FullHeal.HasBeenPicked);
		Run(0.2f);
		Assert.True(Heal.ActiveNow && !FullHeal.ActiveNow);
	}

	[Fact]
	public void EnemiesSleepThenChaseOrHeadForTheirGoal()
	{
		Enemy Chaser = Foe(0);
		Chaser.transform.position = new Vector3(0, 3.4f, 0);
		Run(4.9f);
		// The exact equality shows the enemy has not moved while asleep.
		Assert.Equal(3.4f, Chaser.transform.position.y);
		Run(0.6f);
		Assert.True(Chaser.transform.position.y < 3.2f);

		Enemy Boss = Foe(2);
		Level.Missions.Stages[2].Activate();
		Run(1);
		Assert.Equal(0.5f, ColorOf(Boss).a, 1);
		Assert.True(Boss.transform.position.y < 8.8f);
	}

	[Fact]
	public void WeaponHitsCostThirtyEverySixTenthsUntilTheEnemyFallsAndGoes()
	{
		Enemy Chaser = Foe(0);
		Rigidbody2D Weapon = ActivateStage(0);
		Hold(Chaser, Weapon, 1.7f);
		Assert.True(ColorOf(Chaser).g < 1);
		Assert.Equal(1, ColorOf(Chaser).a);

		// Runs up to 50 more steps (1 s) and stops at the first step in which the enemy starts to
		// fade; the bound ends the loop if the fade never begins.
		for (int i = 0; i < 50 && ColorOf(Chaser).a == 1; ++i)
		{
			Hold(Chaser, Weapon, 0.02f);
		}
		float Height = Chaser.transform.position.y;
		Run(0.5f);
		Assert.InRange(ColorOf(Chaser).a, 0.2f, 0.8f);
		Assert.True(Chaser.transform.position.y < Height - 0.5f);
		Run(0.6f);
		Assert.True(Chaser == null);
	}

	[Fact]
	public void ShotsFadeAndGoAfterTheirDurationOrOnTheGround()
	{
		GameObject Prefab = Foe(1).Projectile;
		Projectile InTheAir = ((GameObject)Object.Instantiate(Prefab, new Vector3(0, 20, 0), Quaternion.identity)).GetComponent<Projectile>();
		Projectile OnTheGround = ((GameObject)Object.Instantiate(Prefab, new Vector3(-20, 0.1f, 0), Quaternion.identity)).GetComponent<Projectile>();
		InTheAir.Active = OnTheGround.Active = true;
		InTheAir.Duration = OnTheGround.Duration = 1;
		// With no gravity, InTheAir stays at height 20, away from the ground, while OnTheGround
		// starts at 0.1.
		InTheAir.rigidbody2D.gravityScale = 0;

		Run(0.5f);
		Assert.True(OnTheGround == null);
		// Halfway through its one-second duration, the shot's alpha is about 0.5.
		Assert.Equal(0.5f, ColorOf(InTheAir).a, 1);
		Run(0.6f);
		Assert.True(InTheAir == null);
	}
}
