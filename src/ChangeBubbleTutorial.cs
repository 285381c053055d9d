public class ChangeBubbleTutorial : LevelBlueprint {

  protected override void OnEnable() {
    CycleManager.CycleEndedMethods += OnCycleEnded;
  }

  protected override void OnDisable() {
    CycleManager.CycleEndedMethods -= OnCycleEnded;
  }

  void OnCycleEnded(bool newCycleIsComingUp, int numberOfBubblesDamaged, int numberOfBubblesDropped) {
    // This unsubscribes on the first cycle, so the hint is considered only once, even if that shot
    // damaged bubbles.
    CycleManager.CycleEndedMethods -= OnCycleEnded;

    if (numberOfBubblesDamaged > 0)
      return;

    GenericPopup.PopupData data = new GenericPopup.PopupData() {
      id = "tutorial_changebubble"
    };

     // if level is a completed one and tiny tutorial action is set, show the tiny version if possible
    if (ProgressionManager.pm.IsPlayingCompletedLevel() && 
        TinyTutorialUI.tt.CanShowPopup(data)) {
      TinyTutorialUI.tt.PopupData = data;
      TinyTutorialUI.tt.Show();

    } else {    // show normal tutorial popup
      TutorialPopupUI.tp.ShowPopup(data);
    }
  }
}
