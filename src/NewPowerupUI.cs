/*
 * Pops up the powerup earned from the current puzzle, picking the powerup and seed sprites from
 * the reward's type. It closes itself after four seconds and then notifies the current game mode
 * as a MagpieMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewPowerupUI : Lordarex.UIElement
{
    public static NewPowerupUI npui;


    [Header("Hierarchy")]
    public Image powerupImage;
    public Image seedImage;

    [Header("SunBubble")]
    public Sprite sunSprite;
    public Sprite sunSeedSprite;

    [Header("SnowBubble")]
    public Sprite snowSprite;
    public Sprite snowSeedSprite;

    [Header("ThunderBubble")]
    public Sprite thunderSprite;
    public Sprite thunderSeedSprite;

    [Header("TornadoBubble")
    ]
    public Sprite tornadoSprite;
    public Sprite tornadoSeedSprite;

    private void Awake()
    {
        npui = this;
    }

    public override void Show()
    {
        // When the puzzle has no reward, nothing is shown and no close timer starts.
        if (!BoardManager.bm.Puzzle.HasReward())
            return;

        base.Show();

        SetImage();

        StartCoroutine(CloseAfterDuration());
    }

    void SetImage()
    {
        Type type;
        bool valid = BoardManager.bm.Puzzle.levelData.TryGetRewardAsType(out type);
        // If the reward type can't be read or is not a Powerup, an exception is logged and the
        // method returns before any sprite is set.
        if (!valid || !type.IsSameOrSubclassOf<Powerup>())
        {
            Debug.LogException(("Reward is not type of powerup, this shouldn't be shown").ToException());
            return;
        }

        // The checks run in order and accept subclasses, so a type deriving from more than one
        // listed bubble gets the first match. A Powerup that matches none of them keeps the
        // sprites from the previous showing.
        if (type.IsSameOrSubclassOf<SunBubble>())
        {
            powerupImage.sprite = sunSprite;
            seedImage.sprite = sunSeedSprite;
        }
        else if (type.IsSameOrSubclassOf<SnowBubble>())
        {
            powerupImage.sprite = snowSprite;
            seedImage.sprite = snowSeedSprite;
        }
        else if (type.IsSameOrSubclassOf<ThunderBubble>())
        {
            powerupImage.sprite = thunderSprite;
            seedImage.sprite = thunderSeedSprite;
        }
        else if (type.IsSameOrSubclassOf<TornadoBubble>())
        {
            powerupImage.sprite = tornadoSprite;
            seedImage.sprite = tornadoSeedSprite;
        }

        // Each image takes the pixel size of its newly assigned sprite.
        powerupImage.SetNativeSize();
        seedImage.SetNativeSize();
    }

    IEnumerator CloseAfterDuration()
    {
        yield return new WaitForSeconds(4);
        Hide();

        ((MagpieMode)GameMode.gm).ClickedNewPowerup();
    }
}
