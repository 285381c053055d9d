using UnityEngine;

// this effect will simply perform blit operation with some shader
// therefore it executes in IDLE, GAME and PAUSED modes
[ExecuteInEditMode]
public class SimpleBlit : MonoBehaviour
{
	public Material TransitionMaterial = null;

	/// <summary>
	/// With no material set, the image is copied to dst unchanged.
	/// </summary>
	void OnRenderImage (RenderTexture src, RenderTexture dst)
	{
		if (TransitionMaterial != null)
		{
			Graphics.Blit (src, dst, TransitionMaterial);
		}
		else
		{
			Graphics.Blit (src, dst);
		}
	}

}
