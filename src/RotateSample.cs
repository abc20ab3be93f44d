using UnityEngine;

/// <summary>
/// An example script to demonstrate the many usages of rotate functions in iTween
/// 
/// For complete iTween documentation visit:
/// http://itween.pixelplacement.com
/// </summary>
public class RotateSample : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Rotates by 0.25 on x and back forever, starting after 0.4 s.
		iTween.RotateBy(gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
	}
}
