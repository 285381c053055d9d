/*
 * Shows a strike-over image for each of music, sound and power saver whenever that setting is off.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SettingsLayout : MonoBehaviour
{

	public Image musicStrikeOver;
	public Image sfxStrikeOver;
	public Image powerSaverStrikeOver;

	public void SetActive(bool value)
	{
		this.gameObject.SetActive(value);
	}

	public void UpdateGUI()
	{
		musicStrikeOver.enabled = !DoozyUI.UIManager.Instance.isMusicOn;
		sfxStrikeOver.enabled = !DoozyUI.UIManager.Instance.isSoundOn;

		powerSaverStrikeOver.enabled = !IsPowerSaverOn();
	}

	bool IsPowerSaverOn()
	{
		// A missing key or any stored value other than 1 reads as off, so the strike shows.
		if (!PlayerPrefs.HasKey("powerSaverSate"))
		{
			return false;
		}

		// 1 = ON , 2 = OFF
		if (PlayerPrefs.GetInt("powerSaverSate") == 1)
		{
			return true;
		}

		return false;
	}
}
