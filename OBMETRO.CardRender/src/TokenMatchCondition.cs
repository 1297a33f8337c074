using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Condition matching a record field against a comma-separated list of values.
/// </summary>
internal sealed class TokenMatchCondition : ICondition
{
    private readonly string dataField;
    private readonly string data;
    private readonly bool matches;

    private static string typePrefix = StringTable.Get(1019485619);

    /// <summary>
    /// Creates a data condition for string data<br />
    /// - Data conditions are evaluated <br />
    /// - Data conditions are evaluated against an equals comparison, and comma separated values in the data condition will evaluate as if it is an "Or" comparison.<br />
    /// <br />
    ///     For Example:<br />
    ///       dataField = "field1", data = "A,B,C"<br />
    ///        A field value passed that is equal to "A", or "B", or "C" will result in the ICondition matching.<br />
    /// <br />
    ///       dataField = "field2", data = ""<br />
    ///         A field value passed that is empty or null will result a successful match.
    /// 
    /// </summary>
    /// <param name="dataField">The name of the field to match against the data</param>
    /// <param name="data">The values to match</param>
    /// <param name="matches">Must the condition match those values or not</param>
    public TokenMatchCondition(string dataField, string data, bool matches)
    {
        this.dataField = dataField;
        // Null data is stored as empty, so it matches only a blank field value.
        this.data = data ?? string.Empty;
        this.matches = matches;
    }

    /// <summary>
    /// Evaluates this data condition against the data passed into it
    /// </summary>
    /// <param name="parameters">The values to test this data condition against</param>
    /// <returns>False if the conditions do not pass</returns>
    public bool Evaluate(Dictionary<string, string> parameters)
    {
        if (parameters == null)
        {
            return false;
        }

        // A field missing from the parameters always fails, whichever way matches is set.
        if (!parameters.ContainsKey(dataField.ToLower()))
        {
            return false;
        }

        // The list result is compared with matches, so matches set to false inverts the test.
        return StringListContains(data, parameters[dataField.ToLower()]).Equals(matches);
    }

    internal static ICondition Create(string dataField, string data, bool matches)
    {
        if (string.IsNullOrWhiteSpace(dataField))
        {
            return null;
        }

        // Data must not be null and must begin with the type prefix; otherwise no condition is
        // created.
        data = (data ?? string.Empty).Trim();

        if (!data.StartsWith(typePrefix))
        {
            return null;
        }

        string condition = data.Length > typePrefix.Length ? data.Substring(typePrefix.Length) : string.Empty;

        return new TokenMatchCondition(dataField, condition, matches);
    }
    
    /// <summary>
    /// A case-insensitive any-of test. For example, condition "A,B" against field value "b,c" gives
    /// true. Empty entries are ignored, and a blank condition with a blank value counts as a match.
    /// </summary>
    private static bool StringListContains(string str, string stringList)
    {
        if (string.IsNullOrWhiteSpace(str) && string.IsNullOrWhiteSpace(stringList))
        {
            return true;
        }

        List<string> splitList = (stringList ?? string.Empty).ToLower().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
        string[] values = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

        bool result = false;

        foreach (string val in values)
        {
            result = splitList.Contains(val.ToLower());

            if (result)
            {
                break;
            }
        }

        return result;
    }
}
