/*
 * Counts non-grenade objects that land on the floor and sets gameOver on BallInstantiator once
 * maxFallCount is reached. Every object that enters is returned to the shared ball pool.
 */
using System;
using UnityEngine;

[Serializable]
public class Floor : MonoBehaviour
{
	public int maxFallCount = 3;
	BallInstantiator ballInstantiator;
	PoolingManager ballsPool;

	int fallenBallCount;

	// Use this for initialization
	public virtual void Start()
	{
		ballInstantiator = GameObject.Find("Ball Instantiator").GetComponent<BallInstantiator>();
		ballsPool = ballInstantiator.ballsPool;
	}
	
	public virtual void OnTriggerEnter(Collider col)
	{
		if (col.tag != "Grenade")
		{
			fallenBallCount++;
			// With the default of 3, the third fallen ball ends the game.
			if (fallenBallCount >= maxFallCount)
				ballInstantiator.gameOver = true;
		}
		
		ballsPool.Destroy(col.gameObject.transform);
	}
}
