/*
 * Drives the game scripts through the Host and the engine stubs without a scene, one xUnit test
 * per behaviour. Each test builds a level with Host.LoadLevel, steps it with Host.Frame, and feeds
 * pointer input through Host.Feed, Host.Swipe or raw touches. Results are read back from game
 * fields, from object state found through GameObject.all, and from console lines. All of these are
 * static and shared, so every test rebuilds the level it needs and runs one at a time.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	StringWriter output = new StringWriter();

	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets a fresh writer to count lines
	/// in. Application.quitAsked is static and is reset because an earlier test may have quit.
	/// </summary>
	public GameTests() {
		Console.SetOut(output);
		Application.quitAsked = false;
	}

	/// <summary>
	/// Loads level 1 and runs one frame so every object's Start has run. With the default interval
	/// of 100 no ball is thrown during a test's few frames, while 0.01 lets that first frame throw
	/// one.
	/// </summary>
	static BallInstantiator Game(float instantiateInterval = 100, bool forTouchDevice = false) {
		BallInstantiator game = Host.LoadLevel(1, forTouchDevice);
		game.instantiateInterval = instantiateInterval;
		Host.Frame();
		return game;
	}

	static BallInstantiator Current() { return GameObject.Find("Ball Instantiator").GetComponent<BallInstantiator>(); }

	/** A ball of that kind from the game's pool */
	static Transform Ball(BallInstantiator game, string kind) {
		// Keeps drawing from the pool and returning each ball of another kind until the tag
		// matches. The returned ball is left active where the pool placed it.
		Transform ball = game.ballsPool.Instantiate(null);
		while(ball.tag != kind) {
			game.ballsPool.Destroy(ball);
			ball = game.ballsPool.Instantiate(null);
		}
		return ball;
	}

	static GameObject[] Spheres() { return GameObject.all.Where(g => g.GetComponent<Destroyer>() != null).ToArray(); }
	/// <summary>
	/// Prefabs are named and tagged alike by Host.Prefab, so the name check leaves them out. Pool
	/// copies are named by their instance ID and pass. The pool holds 12 balls in all: six kinds,
	/// two of each.
	/// </summary>
	static GameObject[] Balls(bool active) { return GameObject.all.Where(g => g.activeSelf == active && g.GetComponent<Rigidbody>() != null && g.name != g.tag).ToArray(); }
	static string Score() { return GameObject.Find("ScoreText").GetComponent<GUIText>().text; }
	/// <summary>
	/// Sets touches for exactly one frame and leaves the mouse fields as they are, so only the
	/// touch path sees this input.
	/// </summary>
	static void Fingers(params Touch[] touches) {
		Input.touches.AddRange(touches);
		Host.Frame();
		Input.touches.Clear();
	}

	/// <summary>
	/// Matches whole trimmed output lines exactly, case included, so a line with extra text does
	/// not count.
	/// </summary>
	int Count(string line) { return output.ToString().Split('\n').Count(l => l.Trim() == line); }

	[Fact]
	public void ButtonsPlayRetryAndQuit() {
		BallInstantiator menu = Host.LoadLevel(0, false);
		Host.Frame();
		Host.Swipe(menu.play);
		Assert.Equal(1, Application.loadedLevel);
		BallInstantiator game = Current();
		game.gameOver = true;
		Host.Frame();
		Host.Swipe(game.retry);
		Assert.NotSame(game, Current());
		Assert.Equal(1, Application.loadedLevel);
		Current().gameOver = true;
		Host.Frame();
		Host.Swipe(Current().quit);
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(Application.quitAsked);
		Host.Swipe(Current().quit);
		Assert.True(Application.quitAsked);
	}

	[Fact]
	public void SpawnerThrowsAPooledBallUpInsideItsBounds() {
		Game(0.01f);
		GameObject ball = Assert.Single(Balls(true));
		Assert.Equal(11, Balls(false).Length);
		// The spawner sits at x 0 with an x scale of 8, so its bounds run from -4 to 4.
		Assert.InRange(ball.transform.position.x, -4.1f, 4.1f);
		Assert.True(ball.GetComponent<Rigidbody>().velocity.y > 8);
		Assert.NotEqual(0, ball.GetComponent<Rigidbody>().angularVelocity.z);
	}

	[Fact]
	public void MouseSwipeMovesTheLeadDestroyerWithSwipeSounds() {
		LeadDestroyer lead = Game().LeadDestroyers[0];
		// The camera is at (-5, -8, -10) and a screen pixel is 0.01 of a unit. Point (100, 300)
		// casts from (-4, -5, -10) and hits (-4, -5, 0), while (200, 300) hits (-3, -5, 0), as
		// asserted below.
		Host.Feed(new Vector3(100, 300, 0), TouchPhase.Began);
		Assert.True(lead.isActive);
		Assert.True(lead.GetComponent<TrailRenderer>().enabled);
		Host.Feed(new Vector3(140, 300, 0), TouchPhase.Moved);
		Host.Feed(new Vector3(200, 300, 0), TouchPhase.Moved);
		// Only the two Moved frames give swipe sounds; Began gives none.
		Assert.Equal(2, Count("[sound] swipe"));
		Assert.Equal(-3, lead.transform.position.x, 3);
		Assert.Equal(-5, lead.transform.position.y, 3);
		Host.Feed(new Vector3(200, 300, 0), TouchPhase.Ended);
		Assert.False(lead.isActive);
		Assert.False(lead.GetComponent<TrailRenderer>().enabled);
	}

	[Fact]
	public void TouchSwipeTakesAndFreesALeadDestroyer() {
		LeadDestroyer lead = Game(100, true).LeadDestroyers[0];
		// With touch the Began frame only claims finger 0; the lead becomes active on the next
		// Moved frame.
		Host.Feed(new Vector3(100, 300, 0), TouchPhase.Began);
		Assert.Equal(0, lead.lastFingerID);
		Assert.False(lead.isActive);
		Host.Feed(new Vector3(200, 300, 0), TouchPhase.Moved);
		Assert.True(lead.isActive);
		Assert.Equal(1, Count("[sound] swipe"));
		Assert.Equal(-3, lead.transform.position.x, 3);
		// A second finger beginning while finger 0 moves takes over the lead, and that finger
		// ending frees it (-1) and stops the trail.
		Fingers(new Touch { fingerId = 0, position = new Vector3(200, 300, 0), phase = TouchPhase.Moved }, new Touch { fingerId = 1, position = new Vector3(500, 300, 0), phase = TouchPhase.Began });
		Assert.Equal(1, lead.lastFingerID);
		Fingers(new Touch { fingerId = 1, position = new Vector3(500, 300, 0), phase = TouchPhase.Ended });
		Assert.Equal(-1, lead.lastFingerID);
		Assert.False(lead.isActive);
		Assert.False(lead.GetComponent<TrailRenderer>().enabled);
	}

	[Fact]
	public void SlicingABallScoresBlastsAndPoolsIt() {
		BallInstantiator game = Game();
		Transform ball = Ball(game, "Tennisball");
		// ScreenPoint undoes ScreenPointToRay, so the pointer lands on the ball's centre. The
		// distance 0 is under (1 + 1) / 2 for the two unit scales, so the frame's trigger pass
		// reports the hit.
		Host.Feed(Host.ScreenPoint(ball.position), TouchPhase.Began);
		Assert.Equal("SCORE: 20", Score());
		Assert.False(ball.gameObject.activeSelf);
		Assert.Equal(1, Count("[sound] blast"));
		Assert.Contains(GameObject.all, g => g.tag == "Blast" && g.transform.position.Equals(ball.position));
		// Back to all 12 idle, so the sliced ball was returned to the pool rather than removed.
		Assert.Equal(12, Balls(false).Length);
	}

	[Fact]
	public void SlicingAGrenadeExplodesAndEndsTheGame() {
		BallInstantiator game = Game();
		Transform grenade = Ball(game, "Grenade");
		Host.Feed(Host.ScreenPoint(grenade.position), TouchPhase.Began);
		Assert.True(game.gameOver);
		Assert.Equal(1, Count("[sound] explosion"));
		Assert.Contains(GameObject.all, g => g.tag == "Explosion" && g.transform.position.Equals(grenade.position));
	}

	[Fact]
	public void FallenBallsButGrenadesEndTheGameAtMaxFallCount() {
		BallInstantiator game = Game();
		foreach(string kind in new[] { "Grenade", "Football", "Beachball", "Rugbyball" }) {
			Assert.False(game.gameOver);
			Transform ball = Ball(game, kind);
			// The floor is at y -7, so -7.5 is below it and the frame sends the floor a trigger
			// for the ball. The grenade is not counted: the game is still running after the
			// grenade and two balls, and ends on the third ball.
			ball.position = new Vector3(0, -7.5f, 0);
			Host.Frame();
			Assert.False(ball.gameObject.activeSelf);
		}
		Assert.True(game.gameOver);
		Assert.Equal(12, Balls(false).Length);
	}

	[Fact]
	public void GameOverStopsSpawningAndShowsTheAdOnceWithRetryAndQuit() {
		BallInstantiator game = Game(0.01f);
		game.gameOver = true;
		// Five frames with gameOver set: the one ball from the first frame stays the only active
		// one, and the ad and the sound come once, not once per frame.
		for(int x = 0; x < 5; x++)
			Host.Frame();
		Assert.Single(Balls(true));
		Assert.Equal(1, Count("[RevMob Sample App - JavaScript] Ad displayed"));
		Assert.Equal(1, Count("[sound] game over"));
		Assert.True(game.gameOverText.enabled);
		Assert.True(game.retry.activeSelf);
		Assert.True(game.quit.activeSelf);
	}

	[Fact]
	public void DestroyerSpheresAreHiddenTriggersThatTrailTheLead() {
		LeadDestroyer lead = Game().LeadDestroyers[0];
		GameObject[] spheres = Spheres();
		Assert.Equal(lead.destroyerSphereCount, spheres.Length);
		Assert.All(spheres, s => Assert.True(s.collider.isTrigger && !s.renderer.enabled));
		Host.Feed(new Vector3(100, 300, 0), TouchPhase.Began);
		// Point (100, 300) maps to x -4 and (300, 300) to x -2. After the move the spheres stay
		// between the two, in order, each further behind the lead than the one before.
		Assert.All(spheres, s => Assert.Equal(-4, s.transform.position.x, 3));
		Host.Feed(new Vector3(300, 300, 0), TouchPhase.Moved);
		float[] x = spheres.Select(s => s.transform.position.x).ToArray();
		Assert.True(-2 > x[0] && x[0] > x[1] && x[1] > x[2] && x[2] > -4);
	}

	[Fact]
	public void RotateTurnsItsObjectEachFrame() {
		Host.LoadLevel(0, false);
		// Two frames turn the logo to 4 degrees about y.
		Host.Frame();
		Host.Frame();
		Assert.Equal(new Vector3(0, 4, 0), GameObject.Find("Logo").transform.eulerAngles);
	}

	[Fact]
	public void RevMobSessionReachesTheBallInstantiatorsCallback() {
		Game();
		// The stub's RevMob.Start sends SessionIsStarted to the named object at once, and this
		// exact line is looked for.
		Assert.Equal(1, Count("[RevMob Sample App - javascript] Session Started"));
	}

	[Theory]
	[InlineData("Football", 10)]
	[InlineData("Basketball", 10)]
	[InlineData("Rugbyball", 15)]
	[InlineData("Tennisball", 20)]
	[InlineData("Beachball", 5)]
	[InlineData("Grenade", 0)]
	public void EachKindScoresItsPointsOnTheLeadAndTheSpheres(string kind, int points) {
		BallInstantiator game = Game();
		LeadDestroyer lead = game.LeadDestroyers[0];
		lead.Activate();
		// SendMessage starts the returned routine, and the stub runs it through at once, so any
		// wait is already over. Each destroyer hits its own ball and scores once: 2 × points.
		lead.gameObject.SendMessage("OnTriggerEnter", Ball(game, kind).collider);
		Spheres()[0].SendMessage("OnTriggerEnter", Ball(game, kind).collider);
		Assert.Equal(2 * points, lead.score);
	}

	[Fact]
	public void TheSameBallIsNotScoredAgainUntilItsWaitIsOver() {
		BallInstantiator game = Game();
		LeadDestroyer lead = game.LeadDestroyers[0];
		lead.Activate();
		Collider ball = Ball(game, "Football").collider;
		IEnumerator hit = lead.OnTriggerEnter(ball);
		// Stepping once leaves the lead's routine stopped at its first yield, so the Football's
		// wait is still running and the sphere's hit on the same ball adds nothing (10). Finishing
		// the routine ends the wait, and the next hit scores (20).
		hit.MoveNext();
		Destroyer sphere = Spheres()[0].GetComponent<Destroyer>();
		sphere.StartCoroutine(sphere.OnTriggerEnter(ball));
		Assert.Equal(10, lead.score);
		while(hit.MoveNext()) { }
		sphere.StartCoroutine(sphere.OnTriggerEnter(ball));
		Assert.Equal(20, lead.score);
	}

	[Fact]
	public void NothingScoresWhileInactiveAfterGameOverOrInTheMenu() {
		BallInstantiator game = Game();
		LeadDestroyer lead = game.LeadDestroyers[0];
		GameObject[] destroyers = { lead.gameObject, Spheres()[0] };
		Collider[] balls = { Ball(game, "Football").collider, Ball(game, "Tennisball").collider };
		// These hits come before Activate, the second ones after gameOver, and the last ones in
		// the menu level; none of them may add points.
		for(int x = 0; x < 2; x++)
			destroyers[x].SendMessage("OnTriggerEnter", balls[x]);
		lead.Activate();
		game.gameOver = true;
		for(int x = 0; x < 2; x++)
			destroyers[x].SendMessage("OnTriggerEnter", balls[x]);
		Assert.Equal(0, lead.score);
		BallInstantiator menu = Host.LoadLevel(0, false);
		Host.Frame();
		menu.LeadDestroyers[0].Activate();
		foreach(GameObject destroyer in new[] { menu.LeadDestroyers[0].gameObject, Spheres()[0] })
			destroyer.SendMessage("OnTriggerEnter", menu.ballsPool.Instantiate(menu.balls.ballTypes[0]).collider);
		Assert.Equal(0, menu.LeadDestroyers[0].score);
	}

	[Fact]
	public void PoolMakesANewObjectOnlyWhenNoneIsIdle() {
		PoolingManager pool = new PoolingManager();
		Transform prefab = new GameObject("Football").transform;
		Transform made = pool.Instantiate(prefab);
		Assert.NotSame(prefab, made);
		// A made object is named by its instance ID. Once destroyed it is handed back by the next
		// Instantiate and made active again, instead of a new copy being made.
		Assert.Equal(string.Empty + made.GetInstanceID(), made.name);
		pool.Destroy(made);
		Assert.Same(made, pool.Instantiate(prefab));
		Assert.True(made.gameObject.activeSelf);
	}
}
