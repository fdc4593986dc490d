using UnityEngine;
using System.Collections;

[System.Serializable]
public class LeadDestroyer : MonoBehaviour {
	[System.NonSerialized]
	public int score; //Current score
	[System.NonSerialized]
	public string lastID; //ID of the last collided object
	[System.NonSerialized]
	public int lastFingerID = -1; //Current finger ID
	[System.NonSerialized]
	public bool isActive; //Determines if LeadDestroyer can act
	[System.NonSerialized]
	public Vector3 position;
	private GUIText scoreText; //Text in the scene to display score
	public bool showDestroyerSpheres; //Determines if destroyer spheres are hidden or shown
	public int destroyerSphereCount = 3; //Number of destroyer spheres
	public float destroyerSpheresRadius = 0.5f; //Destroyer spheres' radius
	public float destroyerSpheresSpeed = 25; //Destroyer spheres' speed
	private GameObject[] spheres; //List of destroyer spheres
	private Transform destroyerTR; //Self transform
	private BallInstantiator ballInstantiator; //Controls the instantiation of balls
	private PoolingManager ballsPool; //Manages ball objects

	/** Sets up destroyer spheres. */
	public virtual void Start () {
		ballInstantiator = GameObject.Find ("Ball Instantiator").GetComponent<BallInstantiator>();
		ballsPool = ballInstantiator.ballsPool;
		scoreText = GameObject.Find("ScoreText").GetComponent<GUIText>();

		//Initialized trailing spheres (a mini spheres tail)
		spheres = new GameObject[destroyerSphereCount];
		// destroyerSphereCount must be at least 1, because Update always reads spheres[0].
		for(int x=0;x<destroyerSphereCount;x++) {
			spheres[x] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			spheres[x].transform.position = transform.position;
			spheres[x].layer = LayerMask.NameToLayer("Destroyer");

			spheres[x].AddComponent<Destroyer>();
			spheres[x].collider.isTrigger = true;
			spheres[x].transform.localScale = new Vector3(destroyerSpheresRadius,destroyerSpheresRadius,destroyerSpheresRadius);
			if(!showDestroyerSpheres)
				spheres[x].renderer.enabled = false;
		}

		if(!showDestroyerSpheres)
			transform.renderer.enabled = false;
		
		destroyerTR = GetComponent<Transform>();
		destroyerTR.localScale = new Vector3(destroyerSpheresRadius,destroyerSpheresRadius,destroyerSpheresRadius);
		position = destroyerTR.position;
	}

	/** Controls actions of LeadDestroyer collider */
	public virtual IEnumerator OnTriggerEnter(Collider col) {
		// Skips a collider whose name matches the last one hit. During the half-second wait below,
		// the same ball cannot score twice.
		if(isActive && col.name != lastID) {
			// Score and ball removal apply only during live play. Menu buttons are handled below
			// in any state.
			if(!ballInstantiator.gameOver && !ballInstantiator.inMenu) {
				//Updates score
				if(col.collider.tag == "Football")
					score += 10;
				if(col.collider.tag == "Basketball")
					score += 10;
				if(col.collider.tag == "Rugbyball")
					score += 15;
				if(col.collider.tag == "Tennisball")
					score += 20;
				if(col.collider.tag == "Beachball")
					score += 5;
				
				//Grenade blasts effects on screen
				if(col.collider.tag == "Grenade") {
					StartCoroutine(ballInstantiator.Blast("grenade",col.transform.position));
					// A grenade ends the game. Later hits then skip scoring until the level
					// reloads.
					ballInstantiator.gameOver = true;
				} else
					StartCoroutine(ballInstantiator.Blast("ball",col.transform.position));
				
				//Destroys balls
				ballsPool.Destroy(col.gameObject.transform);
				scoreText.text = "SCORE: "+score;
			}

			// Recorded even in the menu or after game over, so a menu button is also ignored on
			// re-entry.
			lastID = col.name;

			//Actions with menu buttons
			if(col.collider.tag == "Play") {
				ballInstantiator.play.SetActiveRecursively(false);
				// Waiting on the blast lets it finish before the level reloads.
				yield return StartCoroutine(ballInstantiator.Blast("ball",col.transform.position));
				Application.LoadLevel(Application.loadedLevel + 1);
			} else if(col.collider.tag == "Retry") {
				ballInstantiator.retry.SetActiveRecursively(false);
				yield return StartCoroutine(ballInstantiator.Blast("ball",col.transform.position));
				Application.LoadLevel(Application.loadedLevel);
			} else if(col.collider.tag == "Quit") {
				ballInstantiator.quit.SetActiveRecursively(false);
				yield return StartCoroutine(ballInstantiator.Blast("grenade",col.transform.position));
				// From the menu Quit closes the app; during a game it returns to level 0.
				if(ballInstantiator.inMenu)
					Application.Quit();
				else
					Application.LoadLevel(0);
			} else {
				//Prevents multi-destruction of balls
				yield return new WaitForSeconds(0.5f);
				// Bumping the numeric name makes it differ from lastID, so this same object can
				// score again once it comes back from the pool. It needs a name that int.Parse
				// accepts, which PoolingManager sets.
				col.name = string.Empty + (int.Parse(col.name) + 1);
			}
		}
	}

	/** Controls position of destroyer spheres */
	public virtual void Update () {
		// position is written from outside, and this copies it to the lead transform every frame.
		destroyerTR.position = position;
		//The lead sphere will always be  the destroyerTR. It is basically the first sphere
		//used to detect collisions
		spheres[0].transform.position = Vector3.Lerp(spheres[0].transform.position, destroyerTR.position, 
			destroyerSpheresSpeed * Time.deltaTime);
		
		//Controls positions of all spheres
		for(int x=1;x<destroyerSphereCount;x++)
			spheres[x].transform.position = Vector3.Lerp(spheres[x].transform.position, spheres[x-1].transform.position, 
			destroyerSpheresSpeed * Time.deltaTime);
	}

	/** Resets position of spheres */
	public virtual void ResetPosition(Vector3 position) {
		destroyerTR.position = position;
		for(int x=0;x<destroyerSphereCount;x++)
			spheres[x].transform.position = destroyerTR.position;
	}

	/** Activates spheres */
	public virtual void Activate() {
		isActive = true;
		for(int x=0;x<destroyerSphereCount;x++)
			spheres[x].GetComponent<Destroyer>().isActive = true;
	}

	/** Deactivates spheres */
	public virtual void Deactivate() {
		isActive = false;
		for(int x=0;x<destroyerSphereCount;x++)
			spheres[x].GetComponent<Destroyer>().isActive = false;
	}
}
