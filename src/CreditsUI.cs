/*
 * Shows the credits screen with a version line that joins the running platform, the player's test
 * group and the application version.
 */
using UnityEngine;
using TMPro;
using Lordarex;

public class CreditsUI : UIElement
{
    public TMP_Text versionText;

    public override void Show()
    {
        base.Show();
		string platformPrefix = Application.platform.ToString();
        versionText.SetText(platformPrefix + "_" + PlayerDataManager.pdm.playerData.meta.testGroup + " v" + Application.version);
    }
}
