/*
 * Serializable pairing of a portal's sprite set with its particle colour.
 */
using System;
using UnityEngine;

[Serializable]
public struct PortalAppearance {
  public Sprite[] sprites;
  public Color particleColor;

  public PortalAppearance(Sprite[] sprites, Color color) {
    this.sprites = sprites;
    this.particleColor = color;
  }
}
