using System;

namespace Jurassic.Compiler
{
    /// <summary>
    /// This delegate is used by generators that generate helper methods instead of inline code.
    /// </summary>
    internal delegate void CodeGenerator(ILGenerator generator, OptimizationInfo optimizationInfo);

    /// <summary>
    /// An enumerated value that represents the .NET type of value that is kept on the evaluation stack.
    /// </summary>
    internal enum NamedILType
    {
        /// <summary>
        /// The null reference type (pushed by a ldnull).
        /// </summary>
        NullReference,
        /// <summary>
        /// An int32, int16, int8, (or an unsigned int32, int16, or int8), pushed by an Ldc_I4 or a conversion (or unsigned conversion) to int32, int16 or int8.
        /// </summary>
        Int32,
        /// <summary>
        /// An int64 (or an unsigned int64), pushed by an Ldc_I8 (or unsigned Ldc_I8), or a conversion (or unsigned conversion) to int64.
        /// </summary>
        Int64,
        /// <summary>
        /// A native int (or an unsigned native int).
        /// </summary>
        IntPtr,
        /// <summary>
        /// A F32 (float32), pushed by Ldc_R4, Ldind_R4, or a conversion to float32.
        /// </summary>
        Float32,
        /// <summary>
        /// A F64 (float64), pushed by Ldc_R8, Ldind_R8, a conversion to float64, or a conversion to native int from float64.
        /// </summary>
        Float64,
        /// <summary>
        /// An address (Ldloca, Ldarga), a managed pointer (Ldarg_s for a byref argument), an interior pointer (Ldelema), or the result of an Mkrefany operation.
        /// </summary>
        Reference,
        /// <summary>
        /// An object reference, pushed by a Newarr, Newobj, or Box instruction.
        /// </summary>
        ObjectRef,
        /// <summary>
        /// A value type (a struct).
        /// </summary>
        ValueType,
        /// <summary>
        /// A value whose type is not known.
        /// </summary>
        Unknown,
    }
}
