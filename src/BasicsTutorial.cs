/// <summary>
/// Shows the match-bubbles tutorial once, after the first shot cycle that damages no bubbles: the
/// small tutorial UI when replaying a completed level that permits it, otherwise the full popup.
/// </summary>
public class BasicsTutorial : LevelBlueprint {
  bool hasShownMatchBubbles = false;

  protected override void OnEnable() {
    CycleManager.CycleEndedMethods += OnCycleEnded;
  }
  protected override void OnDisable() {
    CycleManager.CycleEndedMethods -= OnCycleEnded;
  }

  void OnCycleEnded(bool newCycleIsComingUp, int numberOfBubblesDamaged, int numberOfBubblesDropped) {
    if (numberOfBubblesDamaged > 0)
      return;

    if (hasShownMatchBubbles)
      return;

    // Set before showing; the handler stays subscribed and returns early on every later cycle.
    hasShownMatchBubbles = true;

    GenericPopup.PopupData data = new GenericPopup.PopupData() {
      id = "tutorial_basics_matchbubbles",
    };

    if (ProgressionManager.pm.IsPlayingCompletedLevel() &&
         TinyTutorialUI.tt.CanShowPopup(data)) {
      TinyTutorialUI.tt.PopupData = data;
      TinyTutorialUI.tt.Show();

    } else {
      TutorialPopupUI.tp.ShowPopup(data);
    }
  }
}
