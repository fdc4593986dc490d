/*
 * Drives one play scene. Each frame it reads touch or mouse input and steers LeadDestroyer objects
 * by raycasting the pointer onto the world and keeping the hit point at z 0. It also launches
 * pooled balls upward at a fixed interval and plays swipe sounds. Destroyer and Floor read its
 * ballsPool and set gameOver. Once gameOver is set, Update stops spawning and, on the first such
 * frame, shows the game-over text, sound, retry and quit objects and a fullscreen ad. In menu
 * scenes (inMenu) no pools are filled and nothing spawns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class Balls
{
	/// <summary>
	/// Prefabs to spawn. eachBallCount is read index by index alongside this array, and both go to
	/// the pool in Start.
	/// </summary>
	public Transform[] ballTypes;
	public int[] eachBallCount;
}

[Serializable]
public class Sounds
{
	public AudioClip[] swipeSounds;
	public AudioClip[] blastSounds;
	public AudioClip[] explosionSounds;
}

[Serializable]
public class BallBlastParticles
{
	/// <summary>
	/// Read alongside eachParticleCount, like Balls; Blast picks one entry at random for each ball
	/// hit.
	/// </summary>
	public Transform[] particleType;
	public int[] eachParticleCount;
}

[Serializable]
public class ExplosionParticles
{
	/// <summary>
	/// Blast picks one entry at random for each grenade hit.
	/// </summary>
	public Transform[] particleType;
	public int[] eachParticleCount;
}

[Serializable]
public class BallInstantiator : MonoBehaviour
{
	public bool forTouchDevice;
	public bool inMenu;
	public Transform ballInstantiator;
	public List<LeadDestroyer> LeadDestroyers = new List<LeadDestroyer>();
	public Balls balls = new Balls();
	public BallBlastParticles ballBlastParticles = new BallBlastParticles();
	public ExplosionParticles explosionParticles = new ExplosionParticles();
	public Sounds sounds = new Sounds();

	/// <summary>
	/// Seconds a blast particle stays out before Blast returns it to its pool.
	/// </summary>
	public float particleLifeTime = 0.5f;
	/// <summary>
	/// Seconds between spawns; Update adds frame time to timer and spawns once it reaches this.
	/// </summary>
	public float instantiateInterval = 1.0f;
	public float upForceMin = 9.0f;
	public float upForceMax = 11.0f;
	/// <summary>
	/// Sideways spread of the launch direction: the x part is drawn from -minAngle to maxAngle
	/// against an up part of 1, so with 0.2 each it ranges from -0.2 to 0.2.
	/// </summary>
	public float minAngle = 0.2f;
	public float maxAngle = 0.2f;
	public float rotationSpeed = 10.0f;
	/// <summary>
	/// Distance in screen pixels the pointer must travel since the last swipe sound before another
	/// can play.
	/// </summary>
	public float swipeDistance = 50.0f;

	//To Destroy Ball
	[NonSerialized]
	public PoolingManager ballsPool = new PoolingManager();

	public GUIText gameOverText;
	public AudioClip gameOverSound;
	public GameObject play;
	public GameObject retry;
	public GameObject quit;

	AudioSource swipeAudioSource;
	AudioSource blastAudioSource;

	float timer;

	private RaycastHit hit;
	private Camera cam;
	private Ray ray;
	/// <summary>
	/// Screen position, with z 0, where the last swipe sound was triggered; shared by the touch and
	/// mouse paths.
	/// </summary>
	private Vector3 lastSlicePosition;

	//To Destroy Ball
	LeadDestroyer destroyer;
	PoolingManager ballBlastParticlesPool = new PoolingManager();
	PoolingManager explosionParticlesPool = new PoolingManager();

	[NonSerialized]
	public bool gameOver;
	/// <summary>
	/// Makes the game-over steps in Update run only on the first frame after gameOver is set.
	/// </summary>
	private bool soundPlayed;

	private Dictionary<string, string> APP_IDS = new Dictionary<string, string>();

	private RevMob revmob;

	/***** BANNER AND FULLSCREEN AD CALLBACKS *****/
	public void SessionIsStarted() 
	{
		Debug.Log("[RevMob Sample App - javascript] Session Started");
	}
	
	public void SessionNotStarted(object message) {
		Debug.Log("[RevMob Sample App - javascript] Session not started");
	} 
	
	public void AdDidReceive(object adUnitType)
	{
		Debug.Log("[RevMob Sample App - JavaScript] Ad did received");
	}
	
	public void AdDidFail(object adUnitType)
	{
		Debug.Log("[RevMob Sample App - JavaScript] Ad did fail");
	}
	
	public void AdDisplayed(object adUnitType)
	{
		Debug.Log("[RevMob Sample App - JavaScript] Ad displayed");
	}
	
	public void UserClickedInTheAd(object adUnitType)
	{
		Debug.Log("[RevMob Sample App - JavaScript] Ad clicked");
	}
	
	public void UserClosedTheAd(object adUnitType)
	{
		Debug.Log("[RevMob Sample App - JavaScript] Ad closed");
	}

	/// <summary>
	/// Set to 1 when the fullscreen ad is shown and cleared on the next game-over frame;
	/// soundPlayed stops the ad from showing again in this scene.
	/// </summary>
	public int isAd;

	/***** END OF CALLBACKS *****/

	public virtual void Awake() {
		APP_IDS["Android"] = "YOUR_REVMOB_ANDROID_APP_ID";
		APP_IDS["IOS"] = "YOUR_REVMOB_IOS_APP_ID";
	}

	// Use this for initialization
	public virtual void Start()
	{
		// Starts the ad session with the per-platform IDs filled in Awake.
		revmob = RevMob.Start(APP_IDS, gameObject.name);
		
		// Two sources let a swipe clip and a blast or game-over one-shot sound at the same time;
		// PlaySwipe only checks the swipe source.
		swipeAudioSource = gameObject.AddComponent<AudioSource>();
		blastAudioSource = gameObject.AddComponent<AudioSource>();

		if (inMenu == false)
		{
			// Pools are filled only outside menus, matching the spawn branch in Update, which also
			// skips menus.
			ballsPool.AddObjects(balls.ballTypes, balls.eachBallCount);
			ballBlastParticlesPool.AddObjects(ballBlastParticles.particleType, ballBlastParticles.eachParticleCount);

			explosionParticlesPool.AddObjects(explosionParticles.particleType, explosionParticles.eachParticleCount);
		}

		cam=Camera.main;
	}
	
	// Update is called once per frame
	public virtual void Update()
	{
		if (forTouchDevice)
		{
			for (var i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				
				// Picks the destroyer already bound to this finger. If none matches, destroyer
				// keeps whatever it held from an earlier touch or frame.
				for (var j = 0; j < LeadDestroyers.Count; j++)
				{   
					if (LeadDestroyers[j].lastFingerID == touch.fingerId)
						destroyer = LeadDestroyers[j];
				}
				
				ray = cam.ScreenPointToRay(touch.position);
				
				//SELECT DESTROYER
				if (touch.phase == TouchPhase.Began)
				{
					//if it is a new finger
					if (i < LeadDestroyers.Count)
						if (LeadDestroyers[i].lastFingerID == -1 || LeadDestroyers[i].lastFingerID != touch.fingerId)
						{
							// The i-th touch claims the i-th destroyer, which jumps to the hit
							// point through ResetPosition and shows its trail. continue skips the
							// move and end checks for this touch in this frame.
							LeadDestroyers[i].lastFingerID = touch.fingerId;
							
							if (Physics.Raycast(ray, out hit, 1000))
							{
								LeadDestroyers[i].position = new Vector3(hit.point.x, hit.point.y, 0);
								LeadDestroyers[i].ResetPosition(new Vector3(hit.point.x, hit.point.y, 0));
							}
							
							LeadDestroyers[i].GetComponent<TrailRenderer>().enabled = true;
							
							continue;
						}
					
					//if it is an old finger that has begun phase again
					if (i >= LeadDestroyers.Count)
						LeadDestroyers[LeadDestroyers.Count - 1].lastFingerID = touch.fingerId;
				}
				
				//MOVE
				if (touch.phase == TouchPhase.Moved)
				{
					// Only the destroyer bound to this finger follows it, and it is activated on
					// its first movement rather than on touch-down.
					if (destroyer.lastFingerID == touch.fingerId)
					{
						if (!destroyer.isActive)
							destroyer.Activate();
						
						// touch.position converts to a Vector3 with z 0, so this is a screen-pixel
						// distance. With swipeDistance 50, a 60-pixel drag since the last sound
						// calls PlaySwipe.
						if (Vector3.Distance(touch.position, lastSlicePosition) > swipeDistance)
						{
							PlaySwipe();
							lastSlicePosition = touch.position;
						}
						
						if (Physics.Raycast(ray, out hit, 1000))
							destroyer.position = new Vector3(hit.point.x, hit.point.y, 0);
					}
				}
				
				//END
				if (touch.phase == TouchPhase.Ended)
					if (destroyer.lastFingerID == touch.fingerId && destroyer.isActive)
						destroyer.Deactivate();
				
				//CLEAN
				if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
					if (destroyer.lastFingerID == touch.fingerId)
						if (Input.touchCount > LeadDestroyers.Count)
							LeadDestroyers[LeadDestroyers.Count - 1].lastFingerID = Input.GetTouch(Input.touchCount - 2).fingerId;
						else
						{
							// When more touches are down than there are destroyers, the branch
							// above hands the last destroyer to the touch at index touchCount - 2.
							// Otherwise the finger's destroyer is unbound (-1, as checked at
							// touch-down), deactivated and its trail hidden.
							destroyer.lastFingerID = -1;
							destroyer.Deactivate();
							
							destroyer.GetComponent<TrailRenderer>().enabled = false;
						}
			}
		}
		else
		{
			ray = cam.ScreenPointToRay(Input.mousePosition);
			if (Input.GetMouseButtonDown(0))
			{
				// The mouse path drives only the first destroyer, so LeadDestroyers needs at least
				// one entry. Unlike touch, it activates on press.
				LeadDestroyers[0].Activate();
				
				if (Physics.Raycast(ray, out hit, 1000))
					LeadDestroyers[0].ResetPosition(new Vector3(hit.point.x, hit.point.y, 0));
				
				LeadDestroyers[0].GetComponent<TrailRenderer>().enabled = true;
			}
			
			if (Input.GetMouseButton(0))
			{
				if (Vector3.Distance(Input.mousePosition, lastSlicePosition) > swipeDistance)
				{
					PlaySwipe();
					lastSlicePosition =  Input.mousePosition;
				}
				
				if (Physics.Raycast(ray, out hit, 1000))
					LeadDestroyers[0].position = new Vector3(hit.point.x, hit.point.y, 0);
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				LeadDestroyers[0].GetComponent<TrailRenderer>().enabled = false;
				LeadDestroyers[0].Deactivate();
			}
		}
		
		//instantiate a ball if the game isn't over
		if (gameOver == false && inMenu == false)
		{
			// timer counts only while playing and is reset after each spawn, so at most one ball
			// launches per frame.
			timer += Time.deltaTime;
			
			if (timer >= instantiateInterval)
			{
				// Random.Range with int bounds excludes the max, so every index from 0 to Length -
				// 1 can be chosen.
				Transform tempBall = ballsPool.Instantiate(balls.ballTypes[Random.Range(0, balls.ballTypes.Length)]);

				// Cleared so that the impulse below alone sets the launch motion.
				tempBall.rigidbody.velocity = Vector3.zero;
				// Spawn x is random within the spawner's collider bounds; y and z come from the
				// spawner itself.
				tempBall.position = new Vector3(Random.Range(ballInstantiator.collider.bounds.min.x, ballInstantiator.collider.bounds.max.x), ballInstantiator.position.y, ballInstantiator.position.z);
				// Impulse of 9 to 11 by default along (x, 1, 0), with x taken from the angle
				// range.
				tempBall.rigidbody.AddForce(new Vector3(Random.Range(-minAngle, maxAngle), 1.0f, 0) * Random.Range(upForceMin, upForceMax), ForceMode.Impulse);
				
				// The int range -1 to 1 excludes 1, so this gives -1 or 0. A 0 is turned into 1,
				// so the spin goes either way with equal odds.
				int randomRotateDirection = Random.Range(-1, 1);
				if (randomRotateDirection == 0) randomRotateDirection = 1;
				tempBall.rigidbody.AddTorque(Vector3.forward * rotationSpeed * randomRotateDirection, ForceMode.Impulse);
				
				timer = 0;
			}
		}
		//if it's gameover
		else if (inMenu == false)
		{
			if (soundPlayed == false)
			{
				//BANNER AND FULLSCREEN AD
				if(isAd == 0){
					// Runs only while isAd is 0, on the first game-over frame.
					RevMobFullscreen fullscreen = revmob.CreateFullscreen ();
					fullscreen.Show ();
					isAd = 1;
				}


				gameOverText.enabled = true;
				blastAudioSource.PlayOneShot(gameOverSound);

				// Retry and quit appear here; Destroyer reloads or leaves the scene when one of
				// them is hit.
				retry.SetActiveRecursively(true);
				quit.SetActiveRecursively(true);

				soundPlayed = true;
			}
			else if(isAd == 1){
				isAd = 0;
			}
		}
	}
	
	public virtual void PlaySwipe()
	{
		// A new clip is not started while one is still playing, so quick swipes do not cut each
		// other off.
		if(swipeAudioSource.isPlaying == false)
		{
			swipeAudioSource.clip = sounds.swipeSounds[Random.Range(0, sounds.swipeSounds.Length)];
			swipeAudioSource.Play();
		}
	}

	/// <summary>
	/// Must be run with StartCoroutine. It plays a random sound for the blast type, places a random
	/// pooled particle at the hit point, waits particleLifeTime and returns the particle to its
	/// pool. Any type other than "ball" or "grenade" does nothing.
	/// </summary>
	public virtual IEnumerator Blast(string blastType, Vector3 objectPosition)
	{
		switch (blastType) {
			case "ball":
				blastAudioSource.PlayOneShot(sounds.blastSounds[Random.Range(0, sounds.blastSounds.Length)]);
				
				Transform ballBlastParticle = ballBlastParticlesPool.Instantiate(ballBlastParticles.particleType[Random.Range(0, ballBlastParticles.particleType.Length)]);
				ballBlastParticle.position = objectPosition;
				yield return new WaitForSeconds(particleLifeTime);
				ballBlastParticlesPool.Destroy(ballBlastParticle);
				break;
			case "grenade":
				blastAudioSource.PlayOneShot(sounds.explosionSounds[Random.Range(0, sounds.explosionSounds.Length)]);

				Transform particle = explosionParticlesPool.Instantiate(explosionParticles.particleType[Random.Range(0, explosionParticles.particleType.Length)]);
				particle.position = objectPosition;
				yield return new WaitForSeconds(particleLifeTime);
				explosionParticlesPool.Destroy(particle);

				break;
		}
	}
}
