/*
 * Converts a Vector4 to and from text of the form (x,y,z,w).
 */
using UnityEngine;
using System;

public static class VectorUtils
{

    /// <summary>
    /// Splits on parentheses and commas, dropping empty parts, and parses the first four with the
    /// current culture; fewer than four parts throws.
    /// </summary>
    public static Vector4 ParseVector4(string value)
    {
        String[] substrings = value.Split(new char[] { '(', ')', ',' }, StringSplitOptions.RemoveEmptyEntries);
        Vector4 result = Vector4.zero;

        for (int i = 0; i < 4; i++)
        {
            result[i] = Convert.ToSingle(substrings[i]);
        }
        return result;
    }

    public static String ToString(Vector4 value)
    {
        string result = string.Format("({0},{1},{2},{3})", value[0], value[1], value[2], value[3]);
        return result;
    }
}
