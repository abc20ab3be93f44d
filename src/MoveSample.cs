using UnityEngine;

/// <summary>
/// An example script to demonstrate the many usages of move functions in iTween
/// 
/// For complete iTween documentation visit:
/// http://itween.pixelplacement.com
/// </summary>
public class MoveSample : MonoBehaviour {	
	
	// Use this for initialization
	void Start () {
		// Moves 2 units on x and back forever, starting after 0.1 s.
		iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
	}
}
