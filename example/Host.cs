// Does Unity's part for the scripts, as no scene files exist: makes each level's objects, runs the frames, feeds a player's swipes, reports the triggers and loads the levels.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Host {
	/// <summary>
	/// Objects that have already had Start, so each one gets it once, on the first frame it is
	/// active; LoadLevel clears this along with the level.
	/// </summary>
	static HashSet<GameObject> started = new HashSet<GameObject>();
	static bool touch;
	static string shown;

	/** Plays as a player would: Play, a game, Retry, a game, Quit, then Quit in the menu */
	public static void Main(string[] args) {
		LoadLevel(0, args.Length > 0 && args[0] == "touch");
		int gamesOver = 0;
		while(!Application.quitAsked) {
			BallInstantiator game = GameObject.Find("Ball Instantiator").GetComponent<BallInstantiator>();
			int score = game.LeadDestroyers[0].score;
			// Pooled ball copies are the only active objects with a Rigidbody. Below a score of 60
			// only non-grenades are aimed at; from 60 on, only grenades are, which ends the game.
			GameObject ball = GameObject.all.Find(b => b.activeSelf && b.GetComponent<Rigidbody>() != null && (b.tag == "Grenade") == (score >= 60));
			// The order matters: in the menu, the first pass presses Play and later passes press
			// Quit. At the first game over it presses Retry, and at the second it presses Quit.
			// Otherwise it slices a ball, or lets a frame pass.
			if(game.inMenu)
				Swipe(gamesOver == 0 ? game.play : game.quit);
			else if(game.retry.activeSelf)
				Swipe(++gamesOver == 1 ? game.retry : game.quit);
			else if(ball != null)
				Swipe(ball);
			else
				Frame();
		}
	}

	/** Makes level 0, the menu, or level 1, the game, in place of the old one */
	public static BallInstantiator LoadLevel(int level, bool forTouchDevice) {
		// Dropping every object, prefabs and hidden buttons included, is what removes the old
		// level.
		GameObject.all.Clear();
		started.Clear();
		touch = forTouchDevice;
		Application.loadedLevel = level;
		Application.levelToLoad = -1;
		Console.WriteLine("[level " + level + " loaded]");

		// Screen point (0, 0) lies under world (-5, -8), so screen (100, 300) hits world (-4, -5).
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(-5, -8, -10);
		new GameObject("ScoreText").AddComponent<GUIText>().text = "SCORE: 0";
		GameObject spawner = new GameObject("Ball Instantiator");
		// A width of 8 at x = 0 gives the spawner bounds of -4 to 4, where balls appear.
		spawner.AddComponent<Collider>().transform.localScale = new Vector3(8, 0, 0);
		spawner.transform.position = new Vector3(0, -6, 0);
		BallInstantiator game = spawner.AddComponent<BallInstantiator>();
		GameObject lead = new GameObject("Lead Destroyer");
		lead.AddComponent<Renderer>();
		lead.AddComponent<TrailRenderer>();
		game.LeadDestroyers.Add(lead.AddComponent<LeadDestroyer>());
		new GameObject("Logo").AddComponent<Rotate>();

		game.forTouchDevice = forTouchDevice;
		game.inMenu = level == 0;
		game.ballInstantiator = spawner.transform;
		game.balls.ballTypes = new[] { Prefab("Football", true), Prefab("Basketball", true), Prefab("Rugbyball", true), Prefab("Tennisball", true), Prefab("Beachball", true), Prefab("Grenade", true) };
		game.balls.eachBallCount = new[] { 2, 2, 2, 2, 2, 2 };
		game.ballBlastParticles.particleType = new[] { Prefab("Blast", false) };
		game.ballBlastParticles.eachParticleCount = new[] { 3 };
		game.explosionParticles.particleType = new[] { Prefab("Explosion", false) };
		game.explosionParticles.eachParticleCount = new[] { 2 };
		game.sounds.swipeSounds = new[] { new AudioClip { name = "swipe" } };
		game.sounds.blastSounds = new[] { new AudioClip { name = "blast" } };
		game.sounds.explosionSounds = new[] { new AudioClip { name = "explosion" } };
		game.gameOverSound = new AudioClip { name = "game over" };
		GUIText gameOverText = new GameObject("GameOverText").AddComponent<GUIText>();
		gameOverText.text = "GAME OVER";
		gameOverText.enabled = false;
		game.gameOverText = gameOverText;
		game.play = Button("Play", 2, level == 0);
		game.retry = Button("Retry", 0, false);
		game.quit = Button("Quit", -2, level == 0);
		if(level != 0)
			new GameObject("Floor").AddComponent<Floor>().transform.position = new Vector3(0, -7, 0);

		// Awake is sent only after every object exists, and only to active ones, so the inactive
		// prefabs and hidden buttons get none.
		foreach(GameObject g in GameObject.all.ToArray())
			if(g.activeSelf)
				g.SendMessage("Awake");
		return game;
	}

	/** An inactive prefab tagged with its name; a ball's has a Collider and a Rigidbody */
	static Transform Prefab(string name, bool ball) {
		GameObject prefab = new GameObject(name);
		prefab.tag = name;
		if(ball) {
			prefab.AddComponent<Collider>();
			prefab.AddComponent<Rigidbody>();
		}
		prefab.SetActiveRecursively(false);
		return prefab.transform;
	}

	static GameObject Button(string tag, float y, bool shown) {
		GameObject button = new GameObject(tag);
		button.tag = tag;
		button.AddComponent<Collider>();
		button.transform.position = new Vector3(0, y, 0);
		button.transform.localScale = new Vector3(2, 1, 1);
		button.SetActiveRecursively(shown);
		return button;
	}

	/** One frame: Start, Update, the rigidbodies' moves, the triggers, then the level asked for */
	public static void Frame() {
		// A fixed 60 frames a second keeps runs repeatable.
		Time.deltaTime = 1 / 60f;
		// Count is read on every pass, so objects that a Start adds are started in the same frame.
		for(int x = 0; x < GameObject.all.Count; x++)
			if(GameObject.all[x].activeSelf && started.Add(GameObject.all[x]))
				GameObject.all[x].SendMessage("Start");
		// The loop walks a copy because Update may add objects, which would break a foreach over
		// the live list.
		foreach(GameObject g in GameObject.all.ToArray())
			if(g.activeSelf)
				g.SendMessage("Update");

		GameObject floor = GameObject.Find("Floor");
		foreach(GameObject g in GameObject.all.ToArray()) {
			Rigidbody body = g.GetComponent<Rigidbody>();
			if(!g.activeSelf || body == null)
				continue;
			// Each frame the velocity drops by 9.81 / 60, about 0.16, before it moves the ball.
			body.velocity = body.velocity + new Vector3(0, -9.81f, 0) * Time.deltaTime;
			g.transform.position = g.transform.position + body.velocity * Time.deltaTime;
			if(floor != null && g.transform.position.y < floor.transform.position.y)
				floor.SendMessage("OnTriggerEnter", g.collider);
		}

		// Two objects touch when their centres are closer than half the sum of their x scales,
		// which is 1 for two objects of scale 1.
		foreach(GameObject destroyer in GameObject.all.ToArray())
			if(destroyer.activeSelf && (destroyer.GetComponent<LeadDestroyer>() != null || destroyer.GetComponent<Destroyer>() != null))
				foreach(GameObject target in GameObject.all.ToArray())
					if(target.activeSelf && target.tag != null && target.collider != null
						&& Vector3.Distance(destroyer.transform.position, target.transform.position) < (destroyer.transform.localScale.x + target.transform.localScale.x) / 2)
						destroyer.SendMessage("OnTriggerEnter", target.collider);

		string screen = "";
		foreach(GameObject g in GameObject.all) {
			GUIText text = g.GetComponent<GUIText>();
			if(g.activeSelf && text != null && text.enabled)
				screen += "[" + text.text + "] ";
		}
		// The screen texts are printed only when they change.
		if(screen != shown)
			Console.WriteLine(shown = screen);

		// The level loads last, so no script of the old level runs against the new one in this
		// frame.
		if(Application.levelToLoad >= 0)
			LoadLevel(Application.levelToLoad, touch);
	}

	/** Feeds the pointer at a screen point for one frame: the mouse's button, or finger 0 */
	public static void Feed(Vector3 at, TouchPhase phase) {
		Input.mousePosition = at;
		// The down and up flags last one frame, and the held flag lasts until Ended.
		Input.mouseButtonDown = phase == TouchPhase.Began;
		Input.mouseButton = phase != TouchPhase.Ended;
		Input.mouseButtonUp = phase == TouchPhase.Ended;
		if(touch)
			Input.touches.Add(new Touch { fingerId = 0, position = at, phase = phase });
		Frame();
		Input.mouseButtonDown = Input.mouseButtonUp = false;
		Input.touches.Clear();
	}

	/** Where a point of the z = 0 plane is on the screen */
	public static Vector3 ScreenPoint(Vector3 world) {
		Vector3 at = (world - Camera.main.transform.position) * 100;
		return new Vector3(at.x, at.y, 0);
	}

	/** Swipes across the object from left to right; the player lets go when a level is loaded */
	public static void Swipe(GameObject target) {
		Vector3 at = ScreenPoint(target.transform.position);
		// There are 5 steps, 75 pixels (0.75 units) apart. The loop stops once a level load has
		// removed the target.
		for(int step = -2; step <= 2 && GameObject.all.Contains(target); step++)
			Feed(new Vector3(at.x + step * 75, at.y, 0), step == -2 ? TouchPhase.Began : step == 2 ? TouchPhase.Ended : TouchPhase.Moved);
		// Releases the button when the Ended step was cut short.
		Input.mouseButton = false;
	}
}
