/*
 * Builds and evaluates a date comparison against one entry in a parameter dictionary. Create
 * parses a condition string into a comparison token and a target date. The target can be an
 * explicit date, today, or today shifted by a number of days, and Create returns null for anything
 * it does not recognise. Evaluate looks up the field value under the lower-cased field name and
 * reads it as a date or as a month and year. It compares that with the target at day precision and
 * returns whether the outcome equals the matches flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed class DateCondition : ICondition
{
    private readonly string dataField;
    /// <summary>
    /// Target date; Create always passes it with the time part removed, so comparisons run on whole
    /// days.
    /// </summary>
    private readonly DateTime dateTime;
    /// <summary>
    /// Comparison token cut from the condition string; EvaluateDateConditions checks it against
    /// table strings, and an unknown token makes the comparison false.
    /// </summary>
    private readonly string condition;

    /// <summary>
    /// Expected comparison outcome; when false, Evaluate returns true for dates that fail the
    /// comparison.
    /// </summary>
    private readonly bool matches;

    public DateCondition(string dataField, DateTime dateTime, string condition, bool matches)
    {
        this.dataField = dataField;
        this.dateTime = dateTime;
        this.condition = condition;
        this.matches = matches;
    }

    public static ICondition Create(string dataField, string data, bool matches)
    {

        // Strings under eight characters are rejected before any indexing, which keeps the read at
        // index 2 and the substrings below in range.
        if (data == null || data.Length < 8)
        {
            return null;
        }

        if (!data.StartsWith(StringTable.Get(1019485650)) &&
            !data.StartsWith(StringTable.Get(1019485660)) &&
            !data.StartsWith(StringTable.Get(1019485638)) &&
            !data.StartsWith(StringTable.Get(1019485680)) &&
            !data.StartsWith(StringTable.Get(1019485693))
        )
        {
            return null;
        }


        string prefix;

        // The token starts at index 1. A colon at index 2 means a one-character token and a value
        // from index 3; otherwise the token covers indexes 1 and 2 and the value starts at index
        // 4.
        if (data[2] == ':')
        {
            prefix = data.Substring(1, 1);
        }
        else
        {
            prefix = data.Substring(1, 2);
        }

        string conditionString;

        if (data[2] == ':')
        {
            conditionString = data.Substring(3);
        }
        else
        {
            conditionString = data.Substring(4);
        }

        DateTime results;

        // An explicit date is parsed with the current culture and truncated to midnight.
        if (DateTime.TryParse(conditionString, out results))
        {
            return new DateCondition(dataField, results.Date, prefix, matches);
        }
        else
        {
            // Otherwise only the relative keyword, matched case-insensitively, is accepted;
            // anything else returns null.
            if (conditionString.ToLower().StartsWith(StringTable.Get(1019485670)))
            {
                if (conditionString.ToLower() == StringTable.Get(1019485670))
                {
                    // Today is captured once, when the condition is created, not when it is
                    // evaluated.
                    return new DateCondition(dataField,  DateTime.Now.Date, prefix, matches);
                }
                else
                {
                    if (conditionString.Length < 7)
                    {
                        return null;
                    }

                    // Index 5 holds the sign and the text from index 6 is the day count; with '+'
                    // and "10" the target is today plus 10 days, truncated to midnight.
                    char symbol = conditionString[5];
                    int days;

                    if (int.TryParse(conditionString.Substring(6), out days))
                    {
                        if (symbol == '+')
                        {
                            return new DateCondition(dataField, DateTime.Now.AddDays(days).Date, prefix, matches);
                        }
                        else if (symbol == '-')
                        {
                            return new DateCondition(dataField, DateTime.Now.AddDays(days * -1).Date, prefix, matches);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return null;
            }
        }
    }

    public bool Evaluate(Dictionary<string, string> parameters)
    {
        // A blank field name or a missing dictionary yields false whatever matches is, as does an
        // absent key below.
        if (string.IsNullOrWhiteSpace(dataField) || parameters == null)
        {
            return false;
        }

        // Keys are looked up lower-cased, so the dictionary must store lower-case keys to match.
        if (!parameters.ContainsKey(dataField.ToLower()))
        {
            return false;
        }


        return EvaluateDateConditions(parameters[dataField.ToLower()]).Equals(matches);
    }

    private bool EvaluateDateConditions(string dateString)
    {
        DateTime result;

        // Values are tried first as any date the current culture accepts, then as a month and
        // year; an unparseable value compares as false.
        if (DateTime.TryParse(dateString, out result))
        {
            return EvaluateDateConditions(result.Date);
        }
        else
        {
            DateTime? parsed = DecodeDate(dateString);

            if (!parsed.HasValue)
            {
                return false;
            }

            return EvaluateDateConditions(parsed.Value);
        }
    }

    private bool EvaluateDateConditions(DateTime date)
    {

        if (condition == StringTable.Get(1019485458))
        {
            // The target is the first operand: a negative result means the target is earlier, so
            // with target 1 May and field 3 May only the < 0 and <= 0 branches pass.
            return DateTime.Compare(dateTime, date) == 0;
        }
        else if (condition == StringTable.Get(1019485466))
        {
            return DateTime.Compare(dateTime, date) < 0;
        }
        else if (condition == StringTable.Get(1019485442))
        {
            return DateTime.Compare(dateTime, date) > 0;
        }
        else if (condition == StringTable.Get(1019485450))
        {
            return DateTime.Compare(dateTime, date) <= 0;
        }
        else if (condition == StringTable.Get(1019485493))
        {
            return DateTime.Compare(dateTime, date) >= 0;
        }
        else
        {
            // An unrecognised token fails the comparison, which Evaluate still inverts when
            // matches is false.
            return false;
        }
    }

    /// <summary>
    /// Accepts "month yyyy" with a full or three-letter month and returns the first of that month.
    /// For example, "Mar 2024" has length 8, so the month is Substring(0, 3) = "Mar" and the year
    /// is "2024", giving 1 March 2024. A year that is not four digits from 0001 gives null.
    /// </summary>
    private DateTime? DecodeDate(string date)
    {
        if (date == null || date.Length < 7)
        {
            return null;
        }

        // The month is everything before the last five characters, taken as one separator plus a
        // four-digit year: "January 2024" has length 12, giving "January" and "2024".
        string month = date.Substring(0, date.Length - 5);
        string year = date.Substring(date.Length - 4, 4);
        int yearNumber;

        // NumberStyles.None rejects signs and spaces, and the check against 1 rejects "0000",
        // which the DateTime constructor would not accept.
        if (!int.TryParse(year, NumberStyles.None, CultureInfo.InvariantCulture, out yearNumber) || yearNumber < 1)
        {
            return null;
        }

        switch (month.ToLower())
        {
            case "jan":
            case "january":

                return new DateTime(int.Parse(year), 1, 1);

            case "feb":
            case "february":

                return new DateTime(int.Parse(year), 2, 1);

            case "mar":
            case "march":

                return new DateTime(int.Parse(year), 3, 1);

            case "apr":
            case "april":

                return new DateTime(int.Parse(year), 4, 1);

            // May has one case because its short and full names are the same.
            case "may":

                return new DateTime(int.Parse(year), 5, 1);

            case "jun":
            case "june":

                return new DateTime(int.Parse(year), 6, 1);

            case "jul":
            case "july":

                return new DateTime(int.Parse(year), 7, 1);

            case "aug":
            case "august":

                return new DateTime(int.Parse(year), 8, 1);

            case "sep":
            case "september":

                return new DateTime(int.Parse(year), 9, 1);

            case "oct":
            case "october":

                return new DateTime(int.Parse(year), 10, 1);

            case "nov":
            case "november":

                return new DateTime(int.Parse(year), 11, 1);

            case "dec":
            case "december":

                return new DateTime(int.Parse(year), 12, 1);

            default:
                return null;
        }
    }
}
