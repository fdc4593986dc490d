// Stand-in for the RevMob ad SDK, which can't be had here: no network and no real ad; it answers the named object's callbacks.
using System.Collections.Generic;
using UnityEngine;

public class RevMob {
	string objectName;

	/** Starts a session and answers the named object's SessionIsStarted */
	public static RevMob Start(Dictionary<string, string> appIds, string objectName) {
		RevMob session = new RevMob();
		session.objectName = objectName;
		GameObject.Find(objectName).SendMessage("SessionIsStarted");
		return session;
	}

	public virtual RevMobFullscreen CreateFullscreen() { return new RevMobFullscreen(objectName); }
}

public class RevMobFullscreen {
	string objectName;

	public RevMobFullscreen(string objectName) { this.objectName = objectName; }

	/// <summary>
	/// Shows no ad, unlike the real SDK; it only sends AdDisplayed.
	/// </summary>
	public virtual void Show() { GameObject.Find(objectName).SendMessage("AdDisplayed", "Fullscreen"); }
}
