using UnityEngine;

/// <summary>
/// Enables depth on the parent camera for use
/// with shaders that have custom depth offsets.
/// </summary>
[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	void Start () 
	{
		Set();
	}

	/// <summary>
	/// Only raises None to Depth. Any depth mode already set is left unchanged.
	/// </summary>
	void Set()
	{
		// check whether the camera renders
		// any depth texture at all
		if ( GetComponent<Camera>().depthTextureMode == DepthTextureMode.None )
		{
			// set it to Depth if not
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
