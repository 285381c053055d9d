/*
 * Scatters background sprites down the length of the puzzle for a theme and sets up the sky and
 * fog quad shaders. GenerateBackground hides the previous sprites, walks y positions downward by
 * random gaps until it passes the last grid object, and pairs each position with a shuffled mix of
 * the theme's unique and duplicable sprite settings. Each position takes a pooled child object, a
 * depth from a cycling set of z bands, a facing, and move and scale animations, then gets a blur
 * level from its depth. The pool is this object's children, and the first child is cloned when
 * none are inactive.
 */
using DG.Tweening;
using Sirenix.Serialization;
using UnityEngine;


public class BackgroundGenerator : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it holds the last instance to wake.
	/// </summary>
	public static BackgroundGenerator bg;
	
	/// <summary>
	/// Used only when GenerateBackground is passed a null theme; one is then picked at random.
	/// </summary>
	public BackgroundTheme[] bgThemes;

	public MeshRenderer bgQuadMeshRenderer;
	public MeshRenderer bgFogQuadMeshRenderer;

	/// <summary>
	/// Index into blurDistances for the next sprite's depth band; it carries over between
	/// GenerateBackground calls, so the band order continues rather than restarting.
	/// </summary>
	private int indexer = 0;
	// The gradient made for a theme without one; destroyed when the next one is made.
	private Texture2D generatedGradient;

    /// <summary>
    /// Start of each depth band (a band spans start to start + 10) and also the z thresholds
    /// UpdateSpriteBlur compares against.
    /// </summary>
    private float[] blurDistances = new float[] { 7f, 14f, 20f, 26f};

	void Awake()
	{         
		bg = this;
	}

    public void GenerateBackground(BackgroundTheme bgTheme)
    {        
        if (bgTheme == null)
		{
			bgTheme = bgThemes [Random.Range (0, bgThemes.Length)];		
		}
				
        // Scenery must reach the last grid object's distance from the origin, plus 40 units of
        // margin below it.
        float sceneryLength = Mathf.Abs (PuzzleGrid.pg.GetLastGridObject ().transform.localPosition.y);
		sceneryLength += 40;
        
        TurnOffAllBGObjects ();
        
        var posY = new System.Collections.Generic.List<float> ();
        
        // Starts from a copy of the unique sprites so each of them appears at most once;
        // duplicable entries only fill the positions left over.
        var bgSpriteSettingsList = new System.Collections.Generic.List<BGSpriteSettings> (bgTheme.uniqueSprites);
        // Runs at least once, then until a position reaches -sceneryLength. Example: sceneryLength
        // 100 with every gap 20 gives -20, -40, -60, -80, -100 and stops, so five sprites.
        while (posY.Count == 0 || posY.LastItem () > -sceneryLength)
        {
            if (posY.Count == 0)
            {
                posY.Add (-Random.Range (bgTheme.minMaxDensity.x, bgTheme.minMaxDensity.y));
            }
            else
            {
                posY.Add (posY.LastItem () - Random.Range (bgTheme.minMaxDensity.x, bgTheme.minMaxDensity.y));
            }
            
            // Adds one random duplicable entry whenever positions outnumber settings; with more
            // unique sprites than positions, the extra entries stay in the list and go unused.
            if (bgSpriteSettingsList.Count < posY.Count)
            {
                bgSpriteSettingsList.Add (bgTheme.duplicableSprites [Random.Range (0, bgTheme.duplicableSprites.Count)]);            
            }
        }
        
        // Shuffling after the fill spreads the unique sprites over random heights instead of the
        // topmost positions.
        bgSpriteSettingsList.Shuffle ();        
        
        for (int i = 0; i < posY.Count; i++)
        {                        
            var bgObject = GetBackgroundObjectFromPool().transform;
            // x is random within ±10; z comes from the next depth band.
            bgObject.localPosition = new Vector3 (Random.Range (-10f, 10f), posY [i], GetSpritePosZ ());
            
            var spriteTransform = bgObject.GetChild(0);
            spriteTransform.localPosition = Vector3.zero;
            
            var spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
            // Deeper sprites draw behind nearer ones: z 14.37 gives sortingOrder -1437.
            spriteRenderer.sortingOrder = -Mathf.FloorToInt(bgObject.localPosition.z * 100);
            
            // Positive lookDirection faces right, negative faces left, and 0 flips a coin per
            // sprite.
            bool lookLeft;
            if (bgTheme.lookDirection > 0)
            {
                lookLeft = false;
            }
            else if (bgTheme.lookDirection == 0)
            {
                lookLeft = Random.value > 0.5f;
            }
            else
            {
                lookLeft = true;
            }
            
            spriteTransform.GetComponent<SpriteRenderer>().sprite = bgSpriteSettingsList[i].sprite;
            // Called only after the child renderer's sprite has been replaced.
            spriteTransform.GetComponentInParent<BGSprite>().GetSprites();

            BGAnimMove move;
            // Without a theme override, every enum value whose bits are all set in this entry's
            // moveAnims is a candidate, and one is picked uniformly.
            if (bgTheme.moveAnimOverride == BGAnimMove.None)
            {
                var moveAnim = new System.Collections.Generic.List<BGAnimMove>();
                foreach (BGAnimMove value in System.Enum.GetValues(typeof(BGAnimMove)))
                {
                    if ((bgSpriteSettingsList[i].moveAnims & value) == value)
                    {
                        moveAnim.Add(value);
                    }
                }
                // An entry with no flags set moves as None.
                if (moveAnim.Count == 0) moveAnim.Add(BGAnimMove.None);
                move = moveAnim[Random.Range(0, moveAnim.Count)];
            }
            else
            {
                move = bgTheme.moveAnimOverride;
            }

            BGAnimScale scale;
            // Same selection as for movement, using the entry's scaleAnims flags.
            if (bgTheme.scaleAnimOverride == BGAnimScale.None)
            {
                var scaleAnim = new System.Collections.Generic.List<BGAnimScale>();
                foreach (BGAnimScale value in System.Enum.GetValues(typeof(BGAnimScale)))
                {
                    if ((bgSpriteSettingsList[i].scaleAnims & value) == value)
                    {
                        scaleAnim.Add(value);
                    }
                }
                if (scaleAnim.Count == 0) scaleAnim.Add(BGAnimScale.None);
                scale = scaleAnim[Random.Range(0, scaleAnim.Count)];
            }
            else
            {
                scale = bgTheme.scaleAnimOverride;
            }
                      
            var bgSprite = bgObject.GetComponent<BGSprite>();
            bgSprite.ApplySettings(move, scale, lookLeft, bgTheme.moveTimeScale, bgTheme.scaleTimeScale);
            
            // Must come after localPosition is set, because the blur level is read from the
            // sprite's z.
            UpdateSpriteBlur(bgSprite);
        }
        
        // Shader settings go to both quads so the fog matches the sky.
        SetBackgroundAndFogMaterial(bgTheme);
	}	
	
	/// <summary>
	/// Accessing MeshRenderer.material gives each renderer its own material instance, so these
	/// values don't reach other objects sharing the material asset.
	/// </summary>
	private void SetBackgroundAndFogMaterial(BackgroundTheme bgTheme)
	{
		bgQuadMeshRenderer.material.SetFloat("_Middle", bgTheme.middle);
		bgFogQuadMeshRenderer.material.SetFloat("_Middle", bgTheme.middle);
		
		bgQuadMeshRenderer.material.SetFloat("_LoopTime", bgTheme.loopTime);
		bgFogQuadMeshRenderer.material.SetFloat("_LoopTime", bgTheme.loopTime);
		
		if (bgTheme.gradientTexture != null)
		{
			bgQuadMeshRenderer.material.SetTexture ("_Gradient", bgTheme.gradientTexture);
			bgFogQuadMeshRenderer.material.SetTexture ("_Gradient", bgTheme.gradientTexture);
		}
		else
		{
            Texture2D tex;
            
            if (generatedGradient != null) Destroy(generatedGradient);
            // Rows 0, 1 and 2 hold the top, mid and bottom gradients across gradientResolution
            // pixels; point filtering stops neighbouring rows and samples from blending.
            tex = new Texture2D(bgTheme.gradientResolution, 3) {filterMode = FilterMode.Point};
            generatedGradient = tex;
            
			for (int i = 0; i < bgTheme.gradientResolution; i++)
			{
				// Samples at i / resolution, so with 100 pixels t runs 0 to 0.99 and the
				// gradient's end at 1 is not sampled.
				tex.SetPixel(i, 0, bgTheme.topGradient.Evaluate(i / (float)bgTheme.gradientResolution));
			}
			for (int i = 0; i < bgTheme.gradientResolution; i++)
			{
				tex.SetPixel(i, 1, bgTheme.midGradient.Evaluate(i / (float)bgTheme.gradientResolution));
			}
			for (int i = 0; i < bgTheme.gradientResolution; i++)
			{
				tex.SetPixel(i, 2, bgTheme.botGradient.Evaluate(i / (float)bgTheme.gradientResolution));
			}
			
			// Uploads the SetPixel changes; without it the shader would read the texture's initial
			// contents.
			tex.Apply();
		
			bgQuadMeshRenderer.material.SetTexture ("_Gradient", tex);
			bgFogQuadMeshRenderer.material.SetTexture ("_Gradient", tex);
		}
	}	
	
	/// <summary>
	/// Reuses and activates the first inactive child; otherwise clones child 0, which acts as the
	/// template, copying its current state.
	/// </summary>
	private GameObject GetBackgroundObjectFromPool()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			if (!transform.GetChild(i).gameObject.activeSelf)
			{
				transform.GetChild(i).gameObject.SetActive(true);
				return transform.GetChild(i).gameObject;
			}
		}
		return Instantiate(transform.GetChild(0).gameObject, transform);
	}
		
	/// <summary>
	/// Only active children carrying a BGSprite are hidden, so other children stay as they are.
	/// </summary>
	private void TurnOffAllBGObjects()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeSelf && transform.GetChild(i).GetComponent<BGSprite>())
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	#region Debug
	
	/// <summary>
	/// Editor context-menu helper that calls MoveToTheSide on each active BGSprite child.
	/// </summary>
	[ContextMenu("MoveAllToTheSides")]
	public void MoveAllToTheSides()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeSelf && transform.GetChild(i).GetComponent<BGSprite>())
			{
				transform.GetChild(i).GetComponent<BGSprite>().MoveToTheSide();
			}
		}
	}
	
	#endregion

    /// <summary>
    /// Uses the current band and advances indexer 0→1→2→3→0. Example: indexer 1 returns a z between
    /// 14 and 24 and sets indexer to 2.
    /// </summary>
    private float GetSpritePosZ()
    {
        float minDepth = blurDistances[indexer];
        float maxDepth = minDepth + 10;

        if (indexer <= blurDistances.Length - 2)
        {
            indexer++;
        }
        else
        {
            indexer = 0;
        }

        return Random.Range(minDepth, maxDepth);
    }

    /// <summary>
    /// Scans thresholds from deepest down and uses the first one the z reaches, stopping at index 1
    /// at the latest. Example: z 22 fails 26, passes 20, so level 2; z 10 falls through to level 1,
    /// and index 0 is never passed.
    /// </summary>
    private void UpdateSpriteBlur(BGSprite sprite)
    {
        float posZ = sprite.transform.localPosition.z;

        for (int i = blurDistances.Length - 1; i >= 0; i--)
        {
            if (posZ >= blurDistances[i] || i == 1)
            {
                sprite.UpdateBlur(i);
                break;
            }
        }
    }
}
