/*
 * Empty component that only forces a BGSprite onto its GameObject.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(BGSprite))]
public class AutoSelectBlurSprites : MonoBehaviour
{
    
}	
