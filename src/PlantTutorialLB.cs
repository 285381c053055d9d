/// <summary>
/// Grants the plant enough mana for a power-up, both data and visual, after the first cycle that
/// damages at least ten bubbles, then stops listening; enabling also deactivates the watering can.
/// </summary>
public class PlantTutorialLB : LevelBlueprint {

  protected override void OnEnable() {
    CycleManager.CycleEndedMethods += OnCycleEnded;
    WateringCan.wc.SetActive(false, 0.6f);
  }

  protected override void OnDisable() {
    CycleManager.CycleEndedMethods -= OnCycleEnded;
  }

  void OnCycleEnded(bool newCycleIsComingUp, int numberOfBubblesDamaged, int numberOfBubblesDropped) {
    if (numberOfBubblesDamaged < 10)
      return;

    PowerupPlant.pp.IncreaseMana(PowerupPlant.ManaRequiredToGetPowerUp);
    PowerupPlant.pp.IncreaseManaVisual(PowerupPlant.ManaRequiredToGetPowerUp);
    CycleManager.CycleEndedMethods -= OnCycleEnded;
  }
}
