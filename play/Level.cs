/*
 * Builds the Cave level entirely in code. Load registers Build under that name and requests the
 * level; in this host, the Step that follows runs Build at the end of the frame and resets the
 * level clock. Build makes the ground, the player, an inactive projectile template, the mission
 * markers, three stages of enemies and one pickup per item type. The template must exist before
 * MakeEnemy runs, because shooters receive it there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Does the engine's part: builds the level in code, as Unity would load the scene.
public static class Level
{
	/// <summary>
	/// Both are set by Build, so they stay null until Load's Step has run.
	/// </summary>
	public static MainCharac Charac;
	public static Missions Missions;
	static GameObject ProjectilePrefab;

	public static void Load()
	{
		Application.Levels["Cave"] = Build;
		Application.LoadLevel("Cave");
		Application.Step();
	}

	static GameObject Make(string Name, string Tag, float X, float Y, float Scale)
	{
		GameObject Obj = new GameObject(Name);
		Obj.tag = Tag;
		Obj.transform.position = new Vector3(X, Y, 0);
		Obj.transform.localScale = new Vector3(Scale, Scale, 1);
		Obj.AddComponent<SpriteRenderer>();
		return Obj;
	}

	static void Build()
	{
		// The ground is a 200 by 1 box centred at y=-0.5, so its top is at y=0 and it spans x=-100
		// to 100. It has no Rigidbody2D, so it never moves when struck.
		GameObject Ground = Make("Ground", "Ground", 0, -0.5f, 1);
		Ground.transform.localScale = new Vector3(200, 1, 1);
		Ground.AddComponent<BoxCollider2D>();

		// A circle of radius 0.5 placed at y=0.5 rests exactly on the ground's top.
		GameObject CharacObj = Make("MainCharac", "Player", 0, 0.5f, 1);
		CharacObj.AddComponent<Rigidbody2D>().mass = 2;
		CharacObj.rigidbody2D.gravityScale = 0.5f;
		CharacObj.AddComponent<CircleCollider2D>();
		CharacObj.AddComponent<Animator>();
		Charac = CharacObj.AddComponent<MainCharac>();
		Charac.ChainTex = new Texture2D(32, 32);
		Charac.EndTex = new Texture2D(32, 32);
		Charac.HandTex = new Texture2D(32, 32);
		Charac.LifeBar = new GameObject("LifeBar");
		Charac.LifeBarTotal = new GameObject("LifeBarTotal");
		Charac.ShieldActor = new GameObject("ShieldActor");

		ProjectilePrefab = Make("Projectile", "Untagged", 0, 0, 0.3f);
		ProjectilePrefab.AddComponent<Rigidbody2D>().mass = 0.1f;
		ProjectilePrefab.AddComponent<CircleCollider2D>().isTrigger = true;
		ProjectilePrefab.AddComponent<Projectile>();
		// The template is kept inactive so it is neither simulated, touched nor found by tag.
		ProjectilePrefab.SetActive(false);

		Missions = new GameObject("Missions").AddComponent<Missions>();
		Missions.Over = Make("Over", "Untagged", 0, 0, 1);
		Missions.Victory = new GameObject("Victory");
		Missions.Death = new GameObject("Death");
		Missions.BlueCave = new GameObject("BlueCave");
		Missions.Victory.SetActive(false);
		Missions.Death.SetActive(false);

		Enemy Boss = MakeEnemy(0, 9, true, true);
		Boss.Goal = new GameObject("Goal");
		Boss.Goal.transform.position = new Vector3(0, 4, 0);
		// The list order is the play order: two plain enemies at x=-8 and x=8, then one shooter,
		// then the boss.
		Missions.Stages = new List<Stage>
		{
			MakeStage(MakeEnemy(-8, 1, false, false), MakeEnemy(8, 1, false, false)),
			MakeStage(MakeEnemy(6, 4, true, false)),
			MakeStage(Boss)
		};

		foreach (ItemType Type in Enum.GetValues(typeof(ItemType)))
		{
			// Items sit 3 apart by their numeric value: value 0 sits at x=-7.5, 1 at -4.5 and 2 at
			// -1.5.
			GameObject ItemObj = Make("Item" + Type, "Item", (int)Type * 3 - 7.5f, 0.5f, 1);
			// As triggers, items only receive OnTriggerStay2D on contact and never push the
			// player.
			ItemObj.AddComponent<CircleCollider2D>().isTrigger = true;
			Item ItemComp = ItemObj.AddComponent<Item>();
			ItemComp.Type = Type;
			ItemComp.CanBeActive = true;
			ItemComp.DeactivateWhenPicked = true;
		}
	}

	static Enemy MakeEnemy(float X, float Y, bool IsShooter, bool IsBoss)
	{
		GameObject EnemyObj = Make(IsBoss ? "Boss" : "Enemy", "Enemy", X, Y, IsBoss ? 2 : 1);
		// Without gravity, an enemy hangs where it is placed. Drag 1 divides its speed by 1.02 on
		// each 0.02 s step.
		EnemyObj.AddComponent<Rigidbody2D>().gravityScale = 0;
		EnemyObj.rigidbody2D.mass = IsBoss ? 2 : 0.1f;
		EnemyObj.rigidbody2D.drag = 1;
		if (IsBoss)
		{
			EnemyObj.AddComponent<PolygonCollider2D>();
		}
		else
		{
			EnemyObj.AddComponent<CircleCollider2D>();
		}
		EnemyObj.AddComponent<Animator>();

		Enemy EnemyComp = EnemyObj.AddComponent<Enemy>();
		EnemyComp.IsShooter = IsShooter;
		EnemyComp.IsBoss = IsBoss;
		EnemyComp.Projectile = IsShooter ? ProjectilePrefab : null;
		return EnemyComp;
	}

	static Stage MakeStage(params Enemy[] Enemies)
	{
		Stage StageComp = new GameObject("Stage").AddComponent<Stage>();
		// A stage holds the enemies' GameObjects, not their Enemy scripts.
		StageComp.Enemies = new List<GameObject>();
		foreach (Enemy EnemyComp in Enemies)
		{
			StageComp.Enemies.Add(EnemyComp.gameObject);
		}
		return StageComp;
	}
}
