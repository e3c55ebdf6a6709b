using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Emulates the Windows FindFiles pattern match ('*' any run, '?' one character, case-insensitive)
/// on a list of names.
/// </summary>
public static class FindFilesPatternToRegex
{
    /// <summary>
    /// Keeps, in their order, the names whose last path segment fits the pattern.
    /// </summary>
    public static string[] FindFilesEmulator(string pattern, List<string> names)
    {
        Regex regex = Convert(pattern);
        return names.FindAll(name => regex.IsMatch(name.Substring(name.Replace('\\', '/').LastIndexOf('/') + 1))).ToArray();
    }

    private static Regex Convert(string pattern)
    {
        if (pattern == "*.*")
            pattern = "*";
        string expression = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
        return new Regex(expression, RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }
}
