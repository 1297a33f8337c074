/*
 * Tests whether one entry of a string dictionary is among a list of allowed values, compared
 * case-insensitively, and whether that outcome equals the expected flag. Create builds instances
 * and rejects blank keys.
 */
using System.Collections.Generic;

internal sealed class DictionaryCondition : ICondition
{
    private readonly string key;

    private readonly string values;

    private readonly bool expected;

    public DictionaryCondition(string key, string values, bool expected)
    {
        this.key = key;
        // A null value list becomes empty, so Matches never splits null.
        this.values = values ?? string.Empty;
        this.expected = expected;
    }

    public bool Evaluate(Dictionary<string, string> data)
    {
        if (data == null)
        {
            return false;
        }
        // The key is lowercased for lookup, so the dictionary must hold lowercase keys. A null
        // dictionary or a missing key gives false whatever expected is.
        if (!data.ContainsKey(this.key.ToLower()))
        {
            return false;
        }

        // Comparing with expected lets one condition mean "is one of" or, with expected false, "is
        // none of".
        return DictionaryCondition.Matches(this.values, data[this.key.ToLower()]).Equals(this.expected);
    }

    private static bool Matches(string values, string value)
    {
        // A blank list with a blank value counts as a match. A blank list with a non-blank value
        // splits to no parts and gives false.
        if (string.IsNullOrWhiteSpace(values) && string.IsNullOrWhiteSpace(value))
        {
            return true;
        }

        // The list is split on a separator from the string table, and empty parts are dropped. A
        // null value never equals any part.
        var parts = values.Split(new[] { StringTable.bv(1019485611) }, System.StringSplitOptions.RemoveEmptyEntries);

        var matched = false;
        foreach (var part in parts)
        {
            matched = part.ToLower() == value?.ToLower();
            if (matched)
            {
                break;
            }
        }

        return matched;
    }

    internal static ICondition Create(string key, string values, bool expected)
    {
        // Returns null rather than a condition, so callers must check for it.
        if (string.IsNullOrWhiteSpace(key))
        {
            return null;
        }
        return new DictionaryCondition(key, values, expected);
    }
}
