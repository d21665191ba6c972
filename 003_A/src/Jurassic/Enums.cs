/*
 * Declares internal enums; the flag set has aliased values and members that are ORs of single
 * bits.
 */
using System;

namespace Jurassic;

internal enum TwoWayKind { First = 0, Second = 1 }

internal enum ThreeWayKind { First = 0, Second = 1, Third = 2 }

[Flags]
internal enum CombinedFlags
{
    First = 1,
    FirstAlias = 1,
    Second = 2,
    SecondAlias = 2,
    FirstAndSecond = 3,
    Third = 4,
    /// <summary>
    /// 7 = 1 | 2 | 4.
    /// </summary>
    FirstSecondAndThird = 7,
    Fourth = 8,
}
