/*
 * Three-valued constraints (must be false, either, must be true), with checks of whether a bool or
 * another constraint satisfies one.
 */
using UnityEngine;

public class Logic
{
    public enum trilean
    {
        mustBeFalse,
        falseOrTrue,
        mustBeTrue
    }

    public const int mustBeFalse = 0;
    public const int falseOrTrue = 1;
    public const int mustBeTrue = 2;

    public static bool TrileanMatchesBool(Logic.trilean Tri, bool Bool)
    {
        if (Tri == Logic.trilean.mustBeTrue)
        {
            return Bool;
        }
        else
        {
            if (Tri == Logic.trilean.mustBeFalse && Bool)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tri2 satisfies Tri1 only if it is at least as strict in the same direction: mustBeTrue needs
    /// mustBeTrue, mustBeFalse needs mustBeFalse, and falseOrTrue accepts any.
    /// </summary>
    public static bool TrileanMatchesTrilean(Logic.trilean Tri1, Logic.trilean Tri2)
    {
        if (Tri1 == Logic.trilean.mustBeTrue)
        {
            return (Tri2 == Logic.trilean.mustBeTrue);
        }
        else
        {
            if (Tri1 == Logic.trilean.mustBeFalse && (Tri2 != Logic.trilean.mustBeFalse))
            {
                return false;
            }
        }
        return true;
    }
}
