/// <summary>
/// A debug-console entry for one downloadable level; DevelopmentTools registers LoadLevel as the
/// entry's action.
/// </summary>
public class LevelLoadButton {

    readonly string fileName;

    public LevelLoadButton(string fileName) {
        this.fileName = fileName;
    }

    public void LoadLevel() {
        DevelopmentTools.dt.DownloadAndOpenLevel(fileName);
    }
}
