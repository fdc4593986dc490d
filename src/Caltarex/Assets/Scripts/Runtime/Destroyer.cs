/*
 * Scores objects that an active destroyer touches and acts on menu buttons. On a trigger hit it
 * adds points by the collider's tag, starts a Blast on BallInstantiator, returns the object to the
 * shared pool and sets gameOver for a grenade. Play, Retry and Quit tags load the next scene,
 * reload this one or leave, after their blast finishes.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Destroyer : MonoBehaviour
{
	GUIText scoreText;
	[NonSerialized]
	public bool isActive;
	BallInstantiator ballInstantiator;
	PoolingManager ballsPool;
	LeadDestroyer leadDestroyer;

	// Use this for initialization
	public virtual void Start()
	{
		// Found by object name, so these scene objects must exist when Start runs.
		ballInstantiator = GameObject.Find("Ball Instantiator").GetComponent<BallInstantiator>();
		leadDestroyer = GameObject.Find("Lead Destroyer").GetComponent<LeadDestroyer>();
		ballsPool = ballInstantiator.ballsPool;

		scoreText = GameObject.Find("ScoreText").GetComponent<GUIText>();
	}

	// Hit
	public virtual IEnumerator OnTriggerEnter(Collider col)
	{
		// lastID holds the name of the last object hit, so the same name is not scored twice in a
		// row. The rename at the end changes the name so the object can count again later.
		if (isActive && col.name != leadDestroyer.lastID)
		{
			if(ballInstantiator.gameOver == false && ballInstantiator.inMenu == false)
			{
				// Points by tag: Tennisball 20, Rugbyball 15, Football and Basketball 10,
				// Beachball 5; grenades score nothing.
				if (col.collider.tag == "Football")
					leadDestroyer.score += 10;

				if (col.collider.tag == "Basketball")
					leadDestroyer.score += 10;
			
				if (col.collider.tag == "Rugbyball")
					leadDestroyer.score += 15;
			
				if (col.collider.tag == "Tennisball")
					leadDestroyer.score += 20;
			
				if (col.collider.tag == "Beachball")
					leadDestroyer.score += 5;

				if (col.collider.tag == "Grenade")
				{
					StartCoroutine(ballInstantiator.Blast("grenade", col.transform.position));

					ballInstantiator.gameOver = true;
				}
				else
					StartCoroutine(ballInstantiator.Blast("ball", col.transform.position));
				
				ballsPool.Destroy(col.gameObject.transform);

				scoreText.text = "SCORE: "+leadDestroyer.score;
			}

			leadDestroyer.lastID = col.name;

			if(col.collider.tag == "Play")
			{
				ballInstantiator.play.SetActiveRecursively(false);
				yield return StartCoroutine(ballInstantiator.Blast("ball", col.transform.position));

                Application.LoadLevel(Application.loadedLevel+1);
			}
			else if(col.collider.tag == "Retry")
			{
				ballInstantiator.retry.SetActiveRecursively(false);
				yield return StartCoroutine(ballInstantiator.Blast("ball", col.transform.position));

				Application.LoadLevel(Application.loadedLevel);
			}
			else if(col.collider.tag == "Quit")
			{
				ballInstantiator.quit.SetActiveRecursively(false);
				yield return StartCoroutine(ballInstantiator.Blast("grenade", col.transform.position));

				// Quit exits the app from the menu and returns to scene 0 from play.
				if (ballInstantiator.inMenu)
					Application.Quit();
				else
					Application.LoadLevel(0);
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
				
				// Object names must be integer text here, or int.Parse throws. After half a second
				// a name such as 7 becomes 8, so it no longer matches lastID.
				col.name = string.Empty + (int.Parse(col.name) + 1);
			}
		}
	}
}
