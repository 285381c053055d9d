/*
 * Runs the settings panel and applies the sound, music and power-saver settings. Show picks the
 * map or puzzle layout from the current board. The toggles store their state in PlayerPrefs,
 * update UIManager's flags and set the mixer's Music/Volume and Effects/Volume. Music is muted
 * whenever the player has turned it off or any disabler is registered. Start applies the saved
 * settings once and hides both layouts until the panel is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using DoozyUI;
using TMPro;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsUI : Lordarex.UIElement {

    public static SettingsUI sui;

    [Header("Vars")]
    public const float normalVolume = 0f;
    public const float mutedVolume  = -80f;

    [Header("Scene")]
    public SettingsLayout mapBoardLayout;
    public SettingsLayout puzzleBoardLayout;

    [Header("Project")]
    public AudioMixer audioMixer;
    /// <summary>
    /// Objects currently asking for music to be off. Duplicates count once, so a single Remove
    /// undoes any number of Adds by the same object.
    /// </summary>
    private HashSet<MonoBehaviour> musicDisablers = new HashSet<MonoBehaviour>();
    private SettingsLayout currentLayout;

    private void Awake()
    {
        sui = this;
    }

    public void AddMusicDisabler(MonoBehaviour disabler)
    {
        // Each change reapplies the mixer level immediately.
        musicDisablers.Add(disabler);
        UpdateMusicVolume();
    }

    public void RemoveMusicDisabler(MonoBehaviour disabler)
    {
        musicDisablers.Remove(disabler);
        UpdateMusicVolume();
    }

    void Start()
    {
        // sound is off if value is 0
        UIManager.Soundy.masterVolume = (ExtensionMethods.ToInt(UIManager.Instance.isSoundOn));
        SetUserSettings();
        puzzleBoardLayout.SetActive(false);
        mapBoardLayout.SetActive(false);
    }

    public override void Show()
    {
        // Deactivates the previous showing's layout, since the board may have changed since then.
        if (currentLayout != null)
            currentLayout.SetActive(false);

        if (BoardManager.bm.IsOnMap)
        {
            currentLayout = mapBoardLayout;
        }
        else if (BoardManager.bm.IsOnPuzzleBoard)
        {
            currentLayout = puzzleBoardLayout;
        }
        else
        {
            // When neither board applies, the method logs and returns before base.Show, so the
            // panel stays hidden.
            Debug.LogException(("No settings layout available").ToException());
            return;
        }

        if (TinyTutorialUI.tt.isShowing)
            TinyTutorialUI.tt.Hide();

        base.Show();
        currentLayout.SetActive(true);
        currentLayout.UpdateGUI();
    }

    public void OnPressClose()
    {
        Hide();

        // Restores the board's main UI after closing: the world UI on the map, the game UI on a
        // puzzle.
        if (BoardManager.bm.IsOnMap)
        {
            WorldDefaultUI.wdui.Show();
        }

        if (BoardManager.bm.IsOnPuzzleBoard)
        {
            GameUI.gu.Show();
        }
    }

    public void OnPressQuitLevel()
    {
        Hide();
        // Settings hides before the quit confirmation opens; ReallyQuitUI decides whether the
        // puzzle is lost.
        ReallyQuitUI.rqui.Show();
    }

    public void OnPressMusicButton()
    {
        // Flips isMusicOn and stores 1 or 0 under musicState. The mixer still stays muted while
        // any disabler is registered.
        if (UIManager.Instance.isMusicOn)
        {
            PlayerPrefs.SetInt("musicState", 0);
            UIManager.Instance.isMusicOn = false;
        }
        else
        {
            UIManager.Instance.isMusicOn = true;
            PlayerPrefs.SetInt("musicState", 1);
        }

        UpdateMusicVolume();
        currentLayout.UpdateGUI();
        // PlayerPrefs.Save writes the changed values to disk now instead of when the application
        // quits.
        PlayerPrefs.Save();
    }

    public void OnPressSFXButton()
    {
        // Flips sound effects, storing the state under soundState and applying it to both the
        // mixer and Soundy's master volume.
        if (UIManager.Instance.isSoundOn)
        {
            PlayerPrefs.SetInt("soundState", 0);
            DisableSFX();
        }
        else
        {
            PlayerPrefs.SetInt("soundState", 1);
            EnableSFX();
        }

        currentLayout.UpdateGUI();
        PlayerPrefs.Save();
    }

    private void UpdateMusicVolume()
    {
        // Music plays only when enabled and no disabler is registered. A disabler mutes the mixer
        // only, so the player's isMusicOn stays.
        if (UIManager.Instance.isMusicOn && musicDisablers.Count == 0)
        {
            audioMixer.SetFloat("Music/Volume", normalVolume);
            UIManager.Instance.isMusicOn = true;
        }
        else
        {
            audioMixer.SetFloat("Music/Volume", mutedVolume);
        }
    }

    void EnableSFX()
    {
        audioMixer.SetFloat("Effects/Volume", normalVolume);
        UIManager.Instance.isSoundOn = true;
        UIManager.Soundy.masterVolume = 1;
    }

    void DisableSFX()
    {
        audioMixer.SetFloat("Effects/Volume", mutedVolume);
        UIManager.Instance.isSoundOn = false;
        UIManager.Soundy.masterVolume = 0;
    }        

    public void OnPressPowerSaverButton()
    {
        // In the editor the toggle only logs a warning, leaving the frame rate and the stored
        // value untouched.
        if(Application.isEditor)
        {
            Debug.LogWarning("Power saver is disabled in editor");
            return;
        }

        if (IsPowerSaverOn())
        {
            TurnPowerSaverOff();
        }
        else
        {
            TurnPowerSaverOn();
        }

        currentLayout.UpdateGUI();
        PlayerPrefs.Save();
    }

    public void TurnPowerSaverOn()
    {
        Application.targetFrameRate = 30;
        QualitySettings.vSyncCount = 0;
        PlayerPrefs.SetInt("powerSaverSate", 1);
    }

    public void TurnPowerSaverOff()
    {
        // -1 lets the platform use its default frame rate, and a vSyncCount of 1 paces frames to
        // every display refresh.
        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 1;
        PlayerPrefs.SetInt("powerSaverSate", 0);
    }

    bool IsPowerSaverOn()
    {
        // A missing key counts as off, so power saver starts off until the player turns it on.
        if (!PlayerPrefs.HasKey("powerSaverSate"))
        {
            return false;
        }

        if (PlayerPrefs.GetInt("powerSaverSate") == 1)
        {
            return true;
        }

        return false;
    }

    public void SetUserSettings()
    {
        // Reapplies sound effects and music from UIManager's flags, then, outside the editor, the
        // power saver from PlayerPrefs.
        if (UIManager.Instance.isSoundOn)
        {
            EnableSFX();
        }
        else
        {
            DisableSFX();
        }

        UpdateMusicVolume();

       
        // In the editor the frame rate and vSync are left as they are.
        if (Application.isEditor)
            return;

        // Set power saver setting
        if (IsPowerSaverOn())
        {
            TurnPowerSaverOn();
        }
        else
        {
            TurnPowerSaverOff();
        }
    }
}
