using System;
using System.Collections.Generic;

/// <summary>
/// Turns an item's DataConditions text into conditions and checks them against a record's fields.
/// Conditions are separated by ';'. Each one is "field=data" (the field must match) or
/// "field!=data" (the field must not match); the data part is handed to TokenMatchCondition,
/// DateCondition and DictionaryCondition in that order, and the first Create that accepts it
/// makes the condition.
/// </summary>
internal static class ConditionEvaluator
{
    /// <summary>
    /// True when there are no conditions or every condition holds for the data. Entries without '='
    /// or that no condition type accepts are skipped.
    /// </summary>
    public static bool CheckDataConditions(string dataConditions, Dictionary<string, string> data)
    {
        if (string.IsNullOrWhiteSpace(dataConditions))
        {
            return true;
        }

        foreach (string entry in dataConditions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int index = entry.IndexOf('=');

            if (index < 0)
            {
                continue;
            }

            bool matches = index == 0 || entry[index - 1] != '!';
            string field = entry.Substring(0, matches ? index : index - 1).Trim();
            string value = entry.Substring(index + 1);

            ICondition condition = TokenMatchCondition.Create(field, value, matches)
                ?? DateCondition.Create(field, value, matches)
                ?? DictionaryCondition.Create(field, value, matches);

            if (condition != null && !condition.Evaluate(data))
            {
                return false;
            }
        }

        return true;
    }
}
