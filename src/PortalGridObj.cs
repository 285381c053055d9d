using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[RequireComponent(typeof(PortalAnimation))]
public class PortalGridObj : GridObject {
  public PortalAppearances portalAppearances;
  public SpriteRenderer[] spriteRends;
  public ParticleSystem particle;

  public SoundQue enterSQ;
  public SoundQue shootSQ;

  /// <summary>
  /// The first character picks the appearance, and portals with equal labels are paired.
  /// </summary>
  public string Group { get; private set; }     // label of portal piece

  // the other portal of the pair
  PortalGridObj connectedPortal = null;

  PortalAnimation anim = null;

  protected override void Awake() {
    base.Awake();
    anim = GetComponent<PortalAnimation>();
  }

  public override void SetSettings(JSONNode settings) {
    // Data
    Group = settings["group"].Value;

    SetColor();

    particle.Play();

    // find and connect to other portal with same label
    List<PortalGridObj> portals = PuzzleGrid.pg.GetGridObjectsOfType<PortalGridObj>();
    // The first portal set up finds no partner; the second links both ways. Only one other portal
    // per group is linked.
    foreach (var portal in portals) {
      if (portal.Group != Group) continue;
      if (portal == this) continue;
      connectedPortal = portal;
      connectedPortal.ConnectPortal(this);
      break;
    }

    anim.StartAnimations();
  }

  void SetColor() {
    // Letters map from 'A' as 0, so "b" and "B" both give 1. A non-letter label gives an index
    // outside the A–Z range.
    int index = char.ToUpper(Group[0]) - 65; // Turn Name into index. Example: Convert "A" String to A char then remove 65 since A char is 65. -> result index 0
    PortalAppearance appearance = portalAppearances.GetPortalAppearance(index);

    // The appearance may have fewer sprites than spriteRends, but not more.
    for (int i = 0; i < appearance.sprites.Length; i++)
      spriteRends[i].sprite = appearance.sprites[i];

    var main = particle.main;
    main.startColor = appearance.particleColor;
  }

  public override IEnumerator BubbleLandedInside(BubbleGridObj bubbleThatLanded, Vector2 angle) {
    AbsorbBubble(bubbleThatLanded, angle);

    yield return new WaitForSeconds(0.7f);
    // The 0.7 second wait lets the absorb feedback play before the bubble reappears at the partner
    // portal.
    connectedPortal.ShootBubble(bubbleThatLanded, angle);

    PuzzleGrid.pg.RemoveFromGrid(this);
    StartPopAnimation(0.5f, PopReason.Damaged);
  }

  void AbsorbBubble(BubbleGridObj bubbleThatLanded, Vector2 angle) {
    bubbleThatLanded.KillSpriteTweens();
    // The bubble is hidden at zero scale and reappears when the partner fires it.
    bubbleThatLanded.spriteTrans.localScale = Vector2.zero;
    SoundEffectManager.sem.PlaySound(enterSQ);

    PunchSprite(angle, Strength.strong);
  }

  public void ShootBubble(BubbleGridObj bubbleThatLanded, Vector2 angle) {
    // move bubble to this
    bubbleThatLanded.transform.position = transform.position;

    // request landing data 
    AimData aimData = BubbleShooter.GetAimData(this, bubbleThatLanded, angle); 

    SoundEffectManager.sem.PlaySound(shootSQ);

    PunchSprite(-angle, Strength.strong);

    // The partner portal also removes itself here, so one entry consumes both portals.
    StartCoroutine(BubbleShooter.bs.Shoot(bubbleThatLanded, aimData));

    PuzzleGrid.pg.RemoveFromGrid(this);
    StartPopAnimation(0.2f, PopReason.Damaged);
  }

  public void ConnectPortal(PortalGridObj otherPortal) {
    connectedPortal = otherPortal;
  }

  public override void Pooled() {
    base.Pooled();
    connectedPortal = null;
    particle.Stop();
    anim.StopLoopingAnimations();
  }

  public override void DropByForceField() {
    base.DropByForceField();

    // make sure that the other portal is still on the grid. If not, then it will be dropped by forcefield by the other portal
    // Bug solution
    if (connectedPortal.gridIndex != -1) connectedPortal.DropByForceField();
  }
}
