using UnityEngine;

/// <summary>
/// This is an empty component with no behaviour; it serves only as a marker.
/// </summary>
public class MarkedForDisplay : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
