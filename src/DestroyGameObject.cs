/*
 * Destroys its own GameObject time seconds after Start.
 */
using UnityEngine;

public class DestroyGameObject : MonoBehaviour {
    public float time;
	
	void Start () {
        Destroy(this.gameObject, time);
	}
	
	void Update () {
		
	}
}
