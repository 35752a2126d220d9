using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The story's variables (whole numbers, 0 when never set) and the conditions goto_if tests on them.
/// </summary>
public static class StoryConditionHelper
{
    static readonly Dictionary<string, int> variables = new Dictionary<string, int>();

    static readonly Regex Condition = new Regex(@"^(\w+)(?:\s*(==|!=|>=|<=|>|<)\s*(-?\d+))?$");

    static readonly Regex Update = new Regex(@"^(\w+)\s*([=+-])\s*(-?\d+)$");

    /// <summary>
    /// "name" holds when the variable is not 0; "name op number" compares it (== != &gt; &gt;= &lt; &lt;=).
    /// A condition that reads as neither is logged and does not hold.
    /// </summary>
    public static bool CheckCondition(string condition)
    {
        var match = Condition.Match(condition.Trim());
        if (!match.Success)
        {
            Debug.LogError($"Story condition not understood: {condition}");
            return false;
        }

        variables.TryGetValue(match.Groups[1].Value, out int value);
        if (!match.Groups[2].Success)
        {
            return value != 0;
        }

        int number = int.Parse(match.Groups[3].Value);
        switch (match.Groups[2].Value)
        {
            case "==": return value == number;
            case "!=": return value != number;
            case ">=": return value >= number;
            case "<=": return value <= number;
            case ">": return value > number;
            default: return value < number;
        }
    }

    /// <summary>
    /// Applies a choice's update entries in order: "name=3" sets, "name+1" adds, "name-1" subtracts.
    /// Null (a choice without updates) changes nothing; an entry that reads as none of these is logged.
    /// </summary>
    public static void ApplyUpdates(IEnumerable<string> updates)
    {
        foreach (var update in updates ?? new string[0])
        {
            var match = Update.Match(update.Trim());
            if (!match.Success)
            {
                Debug.LogError($"Story update not understood: {update}");
                continue;
            }

            string name = match.Groups[1].Value;
            int number = int.Parse(match.Groups[3].Value);
            variables.TryGetValue(name, out int value);
            variables[name] = match.Groups[2].Value == "=" ? number : match.Groups[2].Value == "+" ? value + number : value - number;
        }
    }

    /// <summary>
    /// Forgets every variable, as when a story starts over.
    /// </summary>
    public static void Clear()
    {
        variables.Clear();
    }
}
