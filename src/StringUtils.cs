using System.Text.RegularExpressions;

/// <summary>
/// String helpers.
/// </summary>
public static class StringUtils {
    /// <summary>
    /// The text a one-line serialized value (an inspector or asset field) stands for: its
    /// backslash escapes (\", \\, \n, \uXXXX...) become the characters, so such a value can carry
    /// quotes for JSON or a line break.
    /// </summary>
    public static string RetrieveString(string raw) {
        return Regex.Unescape(raw);
    }
}
