using System.Collections.Generic;

/// <summary>
/// Names of the scenes opened before the current one, oldest first.
/// </summary>
public static class Back {

    public static List<string> scenes = new List<string>();
}
