/*
 * Internal bit flags, where alias members share a bit and combined members OR several bits.
 */
using System;

namespace Jurassic.Library
{
    [System.Flags]
    internal enum InternalFlags
    {
        Flag1 = 1, 
        Flag1Alias = 1,
        Flag2 = 2,
        Flag2Alias = 2,
        Flags1And2 = 3,
        Flag4 = 4,
        /// <summary>
        /// 7 is 1 | 2 | 4.
        /// </summary>
        Flags1To4 = 7,
        Flag8 = 8
    }
}
