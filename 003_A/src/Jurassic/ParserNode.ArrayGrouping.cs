/*
 * Declares three internal enumerations with explicit consecutive values counting up from zero.
 */
namespace Jurassic
{
    internal enum EFL
    {
        ZP = 0,
        PP = 1,
        FP = 2,
    }

    internal enum SPL
    {
        ZP = 0,
        PP = 1,
        FP = 2,
        /// <summary>
        /// SPL and JFL add this fourth member beyond those EFL shares.
        /// </summary>
        VP = 3,
    }

    internal enum JFL
    {
        ZP = 0,
        PP = 1,
        FP = 2,
        VP = 3,
    }
}
