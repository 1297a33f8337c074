/// <summary>
/// A test run against a card's data dictionary, returning true or false.
/// </summary>
interface ICondition
{
    bool Evaluate(System.Collections.Generic.Dictionary<string, string> data);
}
