/*
 * Lock cell with a group name from level settings. The group's first letter picks its sprite. Only
 * an object whose exact type is KeyGridObj can damage and remove it, which plays the unlock sound.
 */
using SimpleJSON;
using UnityEngine;

public class LockGridObj : GridObject
{
    public string Group { get { return group; } }

    public SpriteRenderer rend;
    public KeyAndLockSprites keyAndLockSprites;

    public RandomSound unlockSQ;

    string group;


    public override void SetSettings(JSONNode settings)
    {
        group = settings["group"].Value;

        SetColor();
    }


    protected override bool DamagedCalc(GridObject damagedBy, float visualWaitDelay)
    {
        if (damagedBy == null)
        {
            Debug.LogException("Lock was damaged by null".ToException());
            return false;
        }

        // Exact type check, so subclasses of KeyGridObj are refused too; a refused hit leaves the
        // collider and damage flag untouched.
        if (damagedBy.GetType() != typeof(KeyGridObj))
        {
            return false;
        }

        base.DamagedCalc(damagedBy, visualWaitDelay);

        return true;
    }


    protected override void OnDamaged(GridObject damagedBy)
    {
        if (damagedBy.GetType() == typeof(KeyGridObj))
        {
            SoundEffectManager.sem.PlaySound(unlockSQ);
            base.OnDamaged(damagedBy);
        }
    }
    
    
    void SetColor()
    {
        // Letter to index: "b" becomes 'B' (66) - 65 = 1, then Mod with the sprite count picks the
        // entry.
        int ind = char.ToUpper(group[0]) - 65;
        ind = ExtensionMethods.Mod(ind, keyAndLockSprites.keyAndLockSprites.Length);
        rend.sprite = keyAndLockSprites.keyAndLockSprites[ind];
    }
}
