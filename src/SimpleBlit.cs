using UnityEngine;

// this effect will simply perform blit operation with some shader
// therefore it executes in IDLE, GAME and PAUSED modes
[ExecuteInEditMode]
public class SimpleBlit : MonoBehaviour
{
	public Material TransitionMaterial = null;

	/// <summary>
	/// With no material set, nothing is written to dst for this effect.
	/// </summary>
	void OnRenderImage (RenderTexture src, RenderTexture dst)
	{
		if (TransitionMaterial != null)
		{
			Graphics.Blit (src, dst, TransitionMaterial);
		}
	}

}
