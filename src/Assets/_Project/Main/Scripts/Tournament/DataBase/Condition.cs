/*
 * Holds one quest condition: a type, an integer subtype and the target value that quest progress
 * is compared against.
 */
using System;

[Serializable]
public class Condition
{
    public ConditionType Type;
    public int SubType;
    public int Value;

    public Condition(ConditionType type, int subType, int value)
    {
        Type = type;
        SubType = subType;
        Value = value;
    }
}
