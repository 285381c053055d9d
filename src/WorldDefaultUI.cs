/*
 * Main world screen that refreshes the daily button on show and when focus returns. It raises
 * OnShowWorldDefaultUIMethods on each show and resets the daily state on hide.
 */
using Lordarex;
using DoozyUI;

public class WorldDefaultUI : Lordarex.UIElement
{
    public static WorldDefaultUI wdui;
    public delegate void OnShowWorldDefaultUI();
    public event OnShowWorldDefaultUI OnShowWorldDefaultUIMethods;
    public DailyButton dailyButton;

    void Awake()
    {
        wdui = this;
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus || !isShowing)
            return;
        
        // The button graphics are redrawn only when UpdateState returns true.
        if(dailyButton.UpdateState(ProgressionManager.pm.IsDailyUnlocked()))
            dailyButton.UpdateButtonGUI();
    }

    public override void Show()
    {
        base.Show();
        
        if(dailyButton.UpdateState(ProgressionManager.pm.IsDailyUnlocked()))
            dailyButton.UpdateButtonGUI();

        if(OnShowWorldDefaultUIMethods != null)
            OnShowWorldDefaultUIMethods();
    }

    public void OnPressSettings()
    {
        Hide();
        SettingsUI.sui.Show();
    }

    public override void Hide()
    {
        base.Hide();
        
        dailyButton.ResetDailyState();
    }
}
