/// <summary>
/// Turns on unlimited watering-can charges as soon as this level blueprint is enabled.
/// </summary>
public class FreeRechargeLB : LevelBlueprint {

  protected override void OnEnable() {
    WateringCan.wc.UnlimitedCharges = true;
  } 
}
