/*
 * Tests flags by converting both enum values to ulong and requiring every bit of value in
 * variable, e.g. 6 has 4; enums of different types throw.
 */
using System;

public static class WPSupportExtensions
{

    public static bool HasFlag(this Enum variable, Enum value)
    {
        // check if from the same type.
        if (variable.GetType() != value.GetType())
        {
            throw new ArgumentException("The checked flag is not from the same type as the checked variable.");
        }
        ulong num = Convert.ToUInt64(value);
        return ((Convert.ToUInt64(variable) & num) == num);
    }
}
