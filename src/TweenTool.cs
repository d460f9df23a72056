/*
 * A MonoBehaviour whose Start and Update are both empty.
 */
using UnityEngine;
public class TweenTool : MonoBehaviour
{
	#region lifeCycle

	void Start()
	{
		
	}

	void Update()
	{
		
	}
	#endregion
}
