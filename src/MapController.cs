/*
 * Handles touch input on the world map. A pan gesture scrolls WorldMapCamera vertically, and a tap
 * picks the level button under the finger. Gestures are added to FingersScript when this
 * controller becomes the active pawn and removed when it stops. On a pan, Began resets the
 * camera's tracking, Executing moves it by the finger's screen Y, and Ended passes the release
 * velocity on for inertial scrolling.
 */
using System;
using UnityEngine;
using DigitalRubyShared;
using Random = System.Random;

public class MapController : PlayerController
{
    [SerializeField]
    private WorldMapCamera worldMapCam;
    
    private PanGestureRecognizer panGesture;
    private TapGestureRecognizer tapGesture;
    
    public override void RegisterGestures()
    {
        isActivePawn = true;
        
        // Each recognizer is created once and reused, so registering again does not attach its
        // handler twice.
        if (panGesture == null) CreatePanGesture();
        FingersScript.Instance.AddGesture(panGesture);
        
        if (tapGesture == null) CreateTapGesture();
        FingersScript.Instance.AddGesture(tapGesture);
    }

    public override void UnregisterGestures()
    {
        isActivePawn = false;
        
        FingersScript.Instance.RemoveGesture(panGesture);
        FingersScript.Instance.RemoveGesture(tapGesture);
    }
    
    private void CreatePanGesture()
    {
        panGesture = new PanGestureRecognizer();
        panGesture.MinimumNumberOfTouchesToTrack = 1;
        panGesture.StateUpdated += OnPanGesture;
    }
    
    void OnPanGesture(GestureRecognizer gesture)
    {
        if (!inputEnabled) return;
        switch (gesture.State)
        {
            case GestureRecognizerState.Began:
                worldMapCam.ResetValues(gesture.FocusY);
                break;
            case GestureRecognizerState.Executing:
                worldMapCam.MoveCamera(gesture.FocusY);
                break;
            case GestureRecognizerState.Ended:
                worldMapCam.SetVelocity(gesture.VelocityY);
                break;
            default: break;
        }
    }
    
    private void CreateTapGesture()
    {
        tapGesture = new TapGestureRecognizer();
        tapGesture.StateUpdated += OnTapGesture;
    }
    
    void OnTapGesture(GestureRecognizer gesture)
    {
        if (!inputEnabled) return;
        
        // Only a tap in the Ended state acts; every other state update is ignored.
        if (gesture.State != GestureRecognizerState.Ended)
        {
            return;
        }

        // A z of minus the camera's z is the distance to the z = 0 plane, so the screen point is
        // projected onto that plane for the 2D overlap test.
        var worldPos = (Vector2)Camera.main.ScreenToWorldPoint(
            new Vector3(gesture.FocusX, gesture.FocusY, -Camera.main.transform.position.z));
        
        var collider = Physics2D.OverlapPoint(worldPos);

        if (collider == null) return;

        var lvlButton = collider.GetComponent<LevelButton>();

        if (lvlButton == null) return;

        if (lvlButton.IsLocked)
        {
            lvlButton.LockedAnimation();
            return;
        }

        // Without enough lives, the no-lives panel opens instead, told which button opened it.
        if (!LivesManager.lm.HasEnoughLivesToPlayLevel())
        {
            NoLivesUI.nlui.SetOpenedFromLvlButton(lvlButton); 
            NoLivesUI.nlui.Show(); 
            
            return;
        }
        
        lvlButton.StartLevel();
    }
}
