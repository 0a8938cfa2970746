/*
 * Drives stage progression. Once the interlude timer passes InterDuration, it advances to the next
 * Stage and activates it, then polls that stage's IsComplete to restart the timer. Advancing past
 * the last stage sets GameEnd. It also toggles the Over, BlueCave, Death and Victory objects,
 * fading the Over overlay out before the first stage and fading it in after death or victory.
 */
using UnityEngine;
using System.Collections.Generic;

public class Missions : MonoBehaviour {

	private MainCharac	Charac;
	public List<Stage> 	Stages;
	public GameObject	Over;
	public GameObject	Victory;
	public GameObject	Death;
	public GameObject	BlueCave;
	private bool		GameEnd = false;
	private float		GameEndTime = 0;
	
	/// <summary>
	/// A value of -1 means no stage has started yet; the first advance, after InterDuration
	/// seconds, moves it to 0.
	/// </summary>
	private int			CurrentStage = -1;
	
	private float		InterTimer = 0;
	private float		InterDuration = 5f;
	
	private bool		GoToNext	=	true;
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Charac == null)
		{
			Charac = GameObject.Find("MainCharac").GetComponent<MainCharac>();
		}
		
		float delta = Time.fixedDeltaTime;
		
		if (CurrentStage == -1)
		{
			Over.SetActive(true);
			BlueCave.SetActive(true);
			
			SpriteRenderer SpriteRendererComp = (Over.renderer) as SpriteRenderer;
		    Color CurCol = Color.white;
		    // The overlay fades from 1 to 0 during the first interlude; with InterDuration 5, it
		    // reaches 0.5 at InterTimer 2.5.
		    CurCol.a = 1f-Mathf.Clamp01(InterTimer/InterDuration);
		    SpriteRendererComp.color = CurCol;
		}
		else
		{
			if (Charac.IsDead == false && GameEnd == false)
			{
				Over.SetActive(false);
			}
			BlueCave.SetActive(false);
		}
		
		Death.SetActive(Charac.IsDead);
		Victory.SetActive(GameEnd);
		if (Charac.IsDead || GameEnd)
		{
			SpriteRenderer SpriteRendererComp = (Over.renderer) as SpriteRenderer;
		    Color CurCol = Color.white;
		    // The overlay fades in to at most 0.8 alpha over five seconds; at GameEndTime 2.5 it
		    // is 0.4.
		    CurCol.a = Mathf.Clamp01(GameEndTime/5f)*0.8f;
		    SpriteRendererComp.color = CurCol;
		    Over.SetActive(true);
		}
		
		if (GoToNext && InterTimer > InterDuration)
		{
			InterDuration = 5f;
			GoToNext = false;
			CurrentStage ++;
			
			if (CurrentStage < Stages.Count)
			{
				Stage StageInstance = Stages[CurrentStage];
				if (StageInstance != null)
				{
					StageInstance.Activate();
				}
			}
			else
			{
				GameEnd = true;
			}
		}
		
		// When the current stage completes, the timer resets, so the next stage starts only after
		// another full InterDuration.
		if (CurrentStage >= 0 && GoToNext == false && CurrentStage < Stages.Count)
		{
			Stage StageInstance = Stages[CurrentStage];	
			if (StageInstance != null)
			{
				if (StageInstance.IsComplete)
				{
					InterTimer = 0;
					GoToNext = true;
				}
			}
		}
		
		InterTimer += delta;
		if (GameEnd || Charac.IsDead)
		{
			GameEndTime += delta;
		}
	}
}
