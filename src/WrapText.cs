/// <summary>
/// Breaks text into lines of at most width characters at spaces; a longer word keeps a line of
/// its own.
/// </summary>
public static class WrapText {

    public static string Wrap(string text, int width) {
        string result = string.Empty;
        string line = string.Empty;

        foreach (string word in text.Split(' ')) {
            if (line.Length > 0 && line.Length + 1 + word.Length > width) {
                result += line + "\n";
                line = word;
            } else {
                line = line.Length > 0 ? line + " " + word : word;
            }
        }

        return result + line;
    }
}
