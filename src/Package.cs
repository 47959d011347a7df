using Sfs2X.Entities.Data;

/// <summary>
/// A packet for the opponent, sent through Net.AddSystemData.
/// </summary>
public class Package : SFSObject {

    public void AddString(string key, string value) {
        PutUtfString(key, value);
    }

    public void AddFloat(string key, float value) {
        PutFloat(key, value);
    }
}
