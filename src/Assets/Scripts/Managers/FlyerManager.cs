/*
 * Creates short-lived animated clips ("flyers") on the in-game interface, keeps them in
 * flyiersList while they play, and removes each one when its clip reaches the "end" frame script.
 * Start resolves the interface, localization, camera and player, then resets the per-type spawn
 * times and the offset ring; IngameStarted runs it again. CreateFlyier checks whether a score
 * flyer of the same type spawned within the last second, and if so adds the next diagonal offset
 * to its drift direction. Update moves only the score flyers, along their direction according to
 * elapsed master time. OnBonusHit and OnNotifyDeath turn game events into flyers at screen
 * positions, and PauseFlyiers and UnpauseFlyiers stop and play every tracked clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;


public class FlyerManager : MonoBehaviour
{
	protected GameObject player;
	private LocalizationUtils localizationUtils;
	protected SAB2_Interface interfaces;
	protected Camera mainCamera;

	protected List<Flyier> flyiersList = new List<Flyier>();
	/// <summary>
	/// Scales drift in UpdateFlyierDirection: displacement equals elapsed time × direction
	/// component × speed.
	/// </summary>
	protected int speed = 300;

	protected int pointFlyiersCounter;
	/// <summary>
	/// Holds entries only for the four Points types, so other types never count as simultaneous; -1
	/// marks "never spawned".
	/// </summary>
	protected Dictionary<Flyier.FlyierType, float> lastFlyerTime;

	/// <summary>
	/// Holds four diagonal offsets, handed out in turn by GetSimultaneouslyRandomDir.
	/// </summary>
	protected List<Vector2> simultaneouslyRandomDirList;
	protected int simultaneouslyRandomDirIdx;
	
	/// <summary>
	/// Appended to clip names and incremented once per flyer; Start does not reset it.
	/// </summary>
	private int flyerindex = 0;

	public class Flyier
	{
		public enum FlyierType
		{
			GoodEnd,
			BadEnd,
			Energy,
			Malus,
			MoreTime,
			HurryUp,
			Text,
			ReadyGo,
			Score,
			FirstGirlOut,
			Points100,
			Points200,
			Points250,
			Points500
		}
		public FlyerManager.Flyier.FlyierType type;
		public int x;
		public int y;
		public string flyierText;
		public Vector3 flyierDirection;
		
		/// <summary>
		/// The clip's userData points back to this object so that StopFlyier can find it.
		/// </summary>
		public MovieClip flyierMc;
		
		/// <summary>
		/// The master-time moment of creation, from which UpdateFlyierDirection measures elapsed
		/// time.
		/// </summary>
		public float spawnTime;
		
		public Flyier(FlyerManager.Flyier.FlyierType _type, string _text, int _x, int _y)
		{
			type = _type;
			flyierText = _text;
			x = _x;
			y = _y;
		}

		public Flyier() {}
	}

	public void CreateFlyier(Flyier flyierOptions)
	{
		// Only type, text, x and y are copied, so any clip or direction on the caller's object is
		// ignored.
		Flyier newFlyierOptions = new Flyier(flyierOptions.type, flyierOptions.flyierText, flyierOptions.x, flyierOptions.y);
		
		float timeSpawn = TimeManager.Instance.MasterSource.TotalTime;
		// Besides answering, this call records the current time for the type, so it must run
		// exactly once per flyer.
		bool randomDir = CheckSimultaneouslyFlyer(newFlyierOptions.type, timeSpawn);
		
		Vector2 randomOffset = new Vector2();
		
		if (randomDir)
		{
			randomOffset = GetSimultaneouslyRandomDir();
		}
		
		switch (newFlyierOptions.type)
		{
			case Flyier.FlyierType.GoodEnd:
			case Flyier.FlyierType.BadEnd:
			case Flyier.FlyierType.Malus:
			case Flyier.FlyierType.Text:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazTopBigAnimClass");
				break;
			case Flyier.FlyierType.ReadyGo:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazReadyGoClass");
				break;
			case Flyier.FlyierType.Energy:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazEnergyAnimClass");
				break;
			case Flyier.FlyierType.FirstGirlOut:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazEnergyLowClass");
				break;
			case Flyier.FlyierType.HurryUp:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazHurryUpClass");
				break;
			case Flyier.FlyierType.Score:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazScoreLeftClass");				
				break;
			case Flyier.FlyierType.Points100:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazScoreClass");
				newFlyierOptions.flyierMc.getChildByName<MovieClip>("mcScoreSprite").gotoAndStop("100");
				
				if (randomDir)
				{
					// The player's forward vector is projected onto the XZ plane with z negated,
					// so facing world +z drifts toward smaller, meaning higher, screen y, matching
					// the top-origin y used for positions. For example, forward (0,0,1) gives
					// (0,-1), and with offset (0.25,0.25) the result is (0.25,-0.75); z is stored
					// as 0.
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z) + randomOffset;
				}
				else
				{
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z);
				}

				Debug.Log("**************************** Flyier.FlyierType.Points100 " + newFlyierOptions.flyierDirection);

				break;
			case Flyier.FlyierType.Points200:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazScoreClass");
				newFlyierOptions.flyierMc.getChildByName<MovieClip>("mcScoreSprite").gotoAndStop("200");			

				if (randomDir)
				{
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z) + randomOffset;		
				}
				else
				{
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z);		
				}

				Debug.Log("**************************** Flyier.FlyierType.Points200 " + newFlyierOptions.flyierDirection);

				break;
			case Flyier.FlyierType.Points250:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazScoreClass");
				newFlyierOptions.flyierMc.getChildByName<MovieClip>("mcScoreSprite").gotoAndStop("250");	

				if (randomDir)
				{
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z) + randomOffset;
				}
				else
				{
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z);
				}

				Debug.Log("**************************** Flyier.FlyierType.Points250 " + newFlyierOptions.flyierDirection);

				break;
			case Flyier.FlyierType.Points500:
				newFlyierOptions.flyierMc = new MovieClip(SAB2_Interface.SWFPath + "mcSvolazScoreClass");
				newFlyierOptions.flyierMc.getChildByName<MovieClip>("mcScoreSprite").gotoAndStop("500");	

				if (randomDir)
				{
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z) + randomOffset;
				}
				else
				{
					newFlyierOptions.flyierDirection = 
						new Vector2(player.gameObject.transform.forward.x, -player.gameObject.transform.forward.z);
				}

				Debug.Log("**************************** Flyier.FlyierType.Points500 " + newFlyierOptions.flyierDirection);

				break;
		}

		// The spawn time is read again here, and that reading is the one UpdateFlyierDirection
		// measures from.
		newFlyierOptions.spawnTime = TimeManager.Instance.MasterSource.TotalTime;
		newFlyierOptions.flyierMc.x = newFlyierOptions.x;
		newFlyierOptions.flyierMc.y = newFlyierOptions.y;
		// For example, the third flyer, of type Points100, is named "Points1003".
		newFlyierOptions.flyierMc.name = newFlyierOptions.type + (++flyerindex).ToString();

		// An empty text skips localization, as the score flyers created here do.
		if (newFlyierOptions.flyierText.Equals(String.Empty) == false)
		{
			localizationUtils.AddTranslationText(newFlyierOptions.flyierMc.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), newFlyierOptions.flyierText);

			// mcTextFX is optional; its label is localized only when the clip contains it.
			if (newFlyierOptions.flyierMc.getChildByName<MovieClip>("mcTextFX") != null)
				localizationUtils.AddTranslationText(newFlyierOptions.flyierMc.getChildByName<MovieClip>("mcTextFX").getChildByName<TextField>("tfLabel"), newFlyierOptions.flyierText);
		}

		// Inserted at child index 5 of mcIngame, then started from frame 1.
		interfaces.mcIngame.addChildAt(newFlyierOptions.flyierMc, 5);
		newFlyierOptions.flyierMc.gotoAndPlay(1);

		flyiersList.Add(newFlyierOptions);
		newFlyierOptions.flyierMc.userData = newFlyierOptions;
		// The frame script on the "end" label calls StopFlyier, which is the only place a flyer
		// leaves the list.
		newFlyierOptions.flyierMc.addFrameScript("end", StopFlyier);
	}

	public void StopFlyier(pumpkin.events.CEvent evt)
	{
		// The Flyier is recovered through the userData set in CreateFlyier.
		Flyier userData = (evt.currentTarget as MovieClip).userData as Flyier;
		
		userData.flyierMc.gotoAndStop("end");
		interfaces.mcIngame.removeChild(userData.flyierMc);
		flyiersList.Remove(userData);

		userData = null;	
	}

	public void PauseFlyiers()
	{
		if (flyiersList.Count > 0) 
		{
			foreach (Flyier f in flyiersList) 
			{
				f.flyierMc.stop();
			}
		}
	}

	public void UnpauseFlyiers()
	{
		if (flyiersList.Count > 0) 
		{
			foreach (Flyier f in flyiersList) 
			{
				f.flyierMc.play();
			}
		}
	}
	
	private void UpdateFlyierDirection(Flyier f)
	{
		// Position is spawn point + elapsed × direction × speed. For example, 0.5 s elapsed with x
		// direction 0.25 and speed 300 moves the clip 37.5 px right of x.
		f.flyierMc.x = f.x +   (TimeManager.Instance.MasterSource.TotalTime - f.spawnTime)*f.flyierDirection.x*speed;
		f.flyierMc.y = f.y +  (TimeManager.Instance.MasterSource.TotalTime - f.spawnTime)*f.flyierDirection.y*speed;
	}

	private void Start ()
	{
		interfaces =  gameObject.GetComponent<SAB2_Interface>();
		localizationUtils = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();
		mainCamera =  GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		player = GameObject.FindGameObjectWithTag("Player");

		// A new dictionary is built on every run, so the Add calls do not collide when
		// IngameStarted runs Start again.
		lastFlyerTime = new Dictionary<Flyier.FlyierType, float>();
		lastFlyerTime.Add(Flyier.FlyierType.Points100, -1);
		lastFlyerTime.Add(Flyier.FlyierType.Points200, -1);
		lastFlyerTime.Add(Flyier.FlyierType.Points250, -1);
		lastFlyerTime.Add(Flyier.FlyierType.Points500, -1);

		simultaneouslyRandomDirList = new List<Vector2>();
		simultaneouslyRandomDirList.Add(new Vector2(-0.25f, -0.25f));
		simultaneouslyRandomDirList.Add(new Vector2(-0.25f, 0.25f));
		simultaneouslyRandomDirList.Add(new Vector2(0.25f, 0.25f));
		simultaneouslyRandomDirList.Add(new Vector2(0.25f, -0.25f));
		simultaneouslyRandomDirIdx = 0;
	}
	
	private bool CheckSimultaneouslyFlyer(Flyier.FlyierType flyerType, float time)
	{
		bool ret = false;
		float lastTime;

		if (lastFlyerTime.TryGetValue(flyerType, out lastTime))
		{
			// For example, a last time of 10.2 and a current time of 10.9 give 0.7 < 1, so an
			// offset is applied. The initial -1 gives time + 1, which is at least 1 for any time ≥
			// 0, so the first spawn gets no offset.
			if ((time - lastTime) < 1)
			{
				ret = true;
			}

			// The time is updated on every tracked spawn, so a chain of rapid spawns keeps
			// receiving offsets.
			lastFlyerTime[flyerType] = time;
		}

		return ret;
	}

	
	private Vector2 GetSimultaneouslyRandomDir()
	{
		// The index is incremented before the read, so after Start the offsets come out at indices
		// 1, 2, 3, 0 and then repeat.
		++simultaneouslyRandomDirIdx;
		if (simultaneouslyRandomDirIdx >= simultaneouslyRandomDirList.Count)
		{
			simultaneouslyRandomDirIdx = 0;
		}
		return simultaneouslyRandomDirList[simultaneouslyRandomDirIdx];
	}
	
	private void IngameStarted()
	{
		Start();
	}
	
	private void Awake()
	{	
	}
	
	private void Update ()
	{	
		if (flyiersList.Count > 0) 
		{
			foreach (Flyier f in flyiersList) 
			{
				// Other types stay at the x and y set when they were created.
				if (f.type == Flyier.FlyierType.Points100 
					|| f.type == Flyier.FlyierType.Points200 
					|| f.type == Flyier.FlyierType.Points250 
					|| f.type == Flyier.FlyierType.Points500 )
				{
					UpdateFlyierDirection(f);
				}
			}
		}
	}
	
	
	private void OnBonusHit(Bonus.BonusObject hitBonus)
	{
		switch (hitBonus.type)
		{
		case Bonus.BonusTypes.Money:
			// A money pickup shows Points200 at the screen centre.
			CreateFlyier(new Flyier(Flyier.FlyierType.Points200, String.Empty, 
			                        (int)(Screen.width * 0.50f), 
			                        (int)(Screen.height * 0.50f)));
			break;
			
		case Bonus.BonusTypes.MedKit:
			// A med kit shows the Energy flyer with a localization key, 35 px below the centre.
			CreateFlyier(new Flyier(Flyier.FlyierType.Energy, "{ingame_energy_restored}", 
			                        (int)(Screen.width * 0.50f), 
			                        (int)(Screen.height * 0.50f + 35)));
			break;
		}
	}
	
	private void OnNotifyDeath(Character c)
	{
		// Deaths of the player and of pianists produce no flyer.
		if (c.gameObject.tag != "Player" && (!c.IsPianist))
		{
			// Subtracting (0,-1.3,0) raises the point 1.3 units above the character's origin. The
			// y value is then flipped with Screen.height − y, because WorldToScreenPoint counts y
			// from the bottom.
			Vector2 dyingPos = mainCamera.WorldToScreenPoint(c.gameObject.transform.position - new Vector3(0,-1.3f,0));
			
			// Bosses and big bosses give Points500; all others give Points100.
			if (!c.IsABoss && !c.IsBigBoss)
				CreateFlyier(new Flyier(Flyier.FlyierType.Points100, String.Empty, (int)dyingPos.x, Screen.height - (int)dyingPos.y));
			else
				CreateFlyier(new Flyier(Flyier.FlyierType.Points500, String.Empty, (int)dyingPos.x, Screen.height - (int)dyingPos.y));
			
		}
	}   
}
