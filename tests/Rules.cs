/*
 * Checks finer rules of play, each on a level freshly loaded by Game's constructor, through the
 * Game helpers. The rules are when items can be picked, the limits on healing and on chain counts,
 * shield and projectile damage, jump strength, shooter patterns, the boss's opening
 * invulnerability, bombs and stage completion. Tests set fields on items, enemies and stages
 * before stepping.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class Rules : Game
{
	[Fact]
	public void ItemsArePickedOnlyWhileActiveAndOnlyByTheLiving()
	{
		Item NewChain = ItemOf(ItemType.NewChain);
		NewChain.transform.position = Charac.transform.position;
		// For its first second the item lies on the character unpicked, and the weapon count stays
		// at one.
		Run(1);
		Assert.False(NewChain.HasBeenPicked);
		Assert.Single(Tagged("Weapon"));

		NewChain.transform.position = new Vector3(50, 0.5f, 0);
		Hold(Foe(1), Charac, 6.5f);
		Assert.True(Charac.IsDead);
		// FullHeal laid on the dead character is not picked, and life stays 0.
		Pick(ItemType.FullHeal);
		Assert.False(ItemOf(ItemType.FullHeal).HasBeenPicked);
		Assert.Equal(0, Life);
	}

	[Fact]
	public void HealStopsAtFullLifeAndFullHealRestoresIt()
	{
		Pick(ItemType.Heal);
		// Heal was picked at full life, so one touch leaving 85 shows life was not raised past
		// 100.
		Hold(Foe(1), Charac, 0.1f);
		Assert.Equal(85, Life, 1);
		Pick(ItemType.FullHeal);
		Assert.Equal(100, Life, 1);
	}

	[Fact]
	public void ChainItemsHangFromHandOrChainEndUpToSixAndFifteenChains()
	{
		Run(0.04f);
		Rigidbody2D FirstEnd = Tagged("Weapon").Single().rigidbody2D;
		Pick(ItemType.MultiChain);
		GameObject NewLink = Tagged("Untagged").Last(O => O.name == "Chain_0");
		// The new chain's first link joins the first chain's end body.
		Assert.Equal(FirstEnd, NewLink.GetComponent<DistanceJoint2D>().connectedBody);

		ItemOf(ItemType.NewChain).DeactivateWhenPicked = false;
		Pick(ItemType.NewChain);
		// The item stays on the character and is picked again over the next half second, but the
		// count stops at six, and below at fifteen.
		Run(0.5f);
		Assert.Equal(6, Tagged("Weapon").Length);

		ItemOf(ItemType.MultiChain).DeactivateWhenPicked = false;
		Pick(ItemType.MultiChain);
		Run(0.5f);
		Assert.Equal(15, Tagged("Weapon").Length);
	}

	[Fact]
	public void ProjectileCostsFiveAndNothingCostsUnderTheShield()
	{
		Run(0.04f);
		GameObject Shot = (GameObject)Object.Instantiate(Foe(1).Projectile, Charac.transform.position, Quaternion.identity);
		Shot.tag = "Projectile";
		// The shot is tagged after it is made, and five steps on the character cost 5.
		Run(0.1f);
		Assert.Equal(95, Life, 1);

		Pick(ItemType.Shield);
		Hold(Foe(1), Charac, 1);
		Assert.Equal(95, Life, 1);
	}

	[Fact]
	public void JumpIsStrongerWithMoreChainsAndNotRepeatedInTheAir()
	{
		Run(0.5f);
		Run(0.02f, KeyCode.UpArrow);
		float OneChain = Charac.rigidbody2D.velocity.y;
		Run(0.3f);
		Run(0.02f, KeyCode.UpArrow);
		// A second Up in the air leaves the peak in the single-jump range.
		Assert.InRange(Peak(), 2.5f, 4);

		ItemOf(ItemType.NewChain).DeactivateWhenPicked = false;
		Pick(ItemType.NewChain);
		Run(0.5f);
		// Presses Up one step at a time, up to 25, until the upward velocity reaches 1.
		for (int i = 0; i < 25 && Charac.rigidbody2D.velocity.y < 1; ++i)
		{
			Run(0.02f, KeyCode.UpArrow);
		}
		Assert.True(Charac.rigidbody2D.velocity.y > OneChain + 1.5f);
	}

	[Theory]
	[InlineData(0, 1)]
	[InlineData(1, 5)]
	[InlineData(2, 10)]
	[InlineData(3, 15)]
	public void ShooterFiresByItsBasePattern(int Pattern, int Shots)
	{
		Foe(1).BasePattern = Pattern;
		Level.Missions.Stages[1].Activate();
		// Waits at most 150 steps (3 s) for the first projectile and counts in that same step, so
		// only the first volley is counted.
		for (int i = 0; i < 150 && Tagged("Projectile").Length == 0; ++i)
		{
			Run(0.02f);
		}
		Assert.Equal(Shots, Tagged("Projectile").Length);
	}

	[Fact]
	public void EnemyWithoutProjectileNeverShoots()
	{
		Foe(1).Projectile = null;
		Level.Missions.Stages[1].Activate();
		Run(4);
		Assert.Empty(Tagged("Projectile"));
	}

	[Fact]
	public void BossCannotBeHitInItsFirstTwoSeconds()
	{
		Enemy Boss = Foe(2);
		Rigidbody2D Weapon = ActivateStage(2);
		// ActivateStage has already run 0.04 s, so the 1.84 s stays under two seconds and the 0.5
		// s more crosses it.
		Hold(Boss, Weapon, 1.8f);
		Assert.Equal(1, ColorOf(Boss).g);
		Hold(Boss, Weapon, 0.5f);
		Assert.True(ColorOf(Boss).g < 1);
	}

	[Fact]
	public void BombHitsEveryActiveEnemyTwiceInItsSecond()
	{
		Level.Missions.Stages[0].Activate();
		Pick(ItemType.Bomb);
		Run(1.5f);
		Assert.Equal(0.4f, ColorOf(Foe(0, 1)).g, 2);
		// Foe(1) belongs to stage 1, which is not activated here, so it keeps full green.
		Assert.Equal(1, ColorOf(Foe(1)).g);
	}

	[Fact]
	public void StageWithoutAutofinishWaitsForItsEnemies()
	{
		Level.Missions.Stages[1].CanAutofinish = false;
		Level.Missions.Stages[1].Activate();
		Level.Missions.Stages[2].Activate();
		Run(20.5f);
		Assert.False(Level.Missions.Stages[1].IsComplete);
		Assert.True(Level.Missions.Stages[2].IsComplete);
	}
}
