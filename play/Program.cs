/*
 * Drives the level from standard input. Each line replaces the set of held keys, runs the given
 * number of fixed steps with those keys held, and prints a status line. A malformed line prints an
 * error and changes neither the held keys nor the level. Level.Load must run first, because Status
 * reads the player and missions that it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Plays the level from typed lines "KEYS FRAMES" and prints one status line after each.
public static class Program
{
	static Dictionary<string, KeyCode> KeyNames = new Dictionary<string, KeyCode>
	{
		{ "Up", KeyCode.UpArrow }, { "Down", KeyCode.DownArrow }, { "Left", KeyCode.LeftArrow },
		{ "Right", KeyCode.RightArrow }, { "Space", KeyCode.Space }, { "Return", KeyCode.Return }
	};

	public static void Main()
	{
		Level.Load();

		string Line;
		while ((Line = Console.ReadLine()) != null)
		{
			// Only spaces separate fields, and a run of spaces counts as one. For example,
			// "Up+Space 50" holds both keys for 50 steps, which is one second at 0.02 s per step.
			string[] Parts = Line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int Frames = 0;
			// A first field of "-" gives an empty key list, which passes the All check below. A
			// stray "+", as in "Up+", yields an empty name, which fails that check.
			string[] Keys = Parts.Length == 2 && Parts[0] != "-" ? Parts[0].Split('+') : new string[0];
			if (Parts.Length != 2 || !int.TryParse(Parts[1], out Frames) || Frames < 0 || !Keys.All(KeyNames.ContainsKey))
			{
				Console.WriteLine("error: expected KEYS FRAMES, KEYS one or more of Up Down Left Right Space Return joined by + or - for none: " + Line);
				continue;
			}

			// A fresh set is built for each line, so any key not named is released; a name given
			// twice counts once.
			Input.Held = new HashSet<KeyCode>(Keys.Select(K => KeyNames[K]));
			// Zero frames steps nothing and only reports the current state.
			for (int i = 0; i < Frames; ++i)
			{
				Application.Step();
			}
			Console.WriteLine(Status());
		}
	}

	static string Status()
	{
		MainCharac Charac = Level.Charac;
		Missions Missions = Level.Missions;
		Vector3 Position = Charac.transform.position;
		// The last active stage counts as current. If none is active, IndexOf gives -1, so
		// StageNumber is 0 and prints as "title".
		Stage Current = Missions.Stages.LastOrDefault(S => S.IsActive);
		int StageNumber = Missions.Stages.IndexOf(Current) + 1;

		// Only active objects are found, so an item whose object has been switched off drops out
		// of the list. "picked" takes precedence over "active".
		string Items = string.Join(" ", GameObject.FindGameObjectsWithTag("Item").Select(O => O.GetComponent<Item>()).Select(I => I.Type + ":" + (I.HasBeenPicked ? "picked" : I.ActiveNow ? "active" : "off")));
		string Shown = string.Join(" ", new[] { Missions.Over, Missions.BlueCave, Missions.Death, Missions.Victory }.Where(O => O.activeSelf).Select(O => O.name));
		// This cast holds only because Level builds Over with Make, which adds a SpriteRenderer.
		float OverAlpha = ((SpriteRenderer)Missions.Over.renderer).color.a;

		// life is the bar's x scale as a percentage, so a scale of 0.75 prints 75.
		return string.Format("t={0:0.00} pos=({1:0.00},{2:0.00}) life={3:0} dead={4} chains={5} shield={6} bomb={7} stage={8}{9} enemies={10} shots={11} items[{12}] shown[{13}] over.alpha={14:0.00}",
			Time.timeSinceLevelLoad, Position.x, Position.y, Charac.LifeBar.transform.localScale.x * 100, Charac.IsDead,
			GameObject.FindGameObjectsWithTag("Weapon").Length, Charac.ShieldTimer > 0, Charac.BombTimer > 0,
			StageNumber == 0 ? "title" : StageNumber.ToString(), Current != null && Current.IsComplete ? "(complete)" : "",
			GameObject.FindGameObjectsWithTag("Enemy").Length, GameObject.FindGameObjectsWithTag("Projectile").Length, Items, Shown, OverAlpha);
	}
}
