using System;
using System.Diagnostics.SymbolStore;
using System.Reflection;
using System.Reflection.Emit;

namespace A
{
	/// <summary>
	/// An implementation of <see cref="VRO"/> that generates IL code using
	/// System.Reflection.Emit.ILGenerator.
	/// </summary>
	internal class ICO : VRO
	{
		/// <summary>
		/// Every emit call writes into this one generator, so instructions land in the stream in
		/// the order the methods are called.
		/// </summary>
		private ILGenerator generator;
        /// <summary>
        /// Fixed at construction; it decides whether RA gives declared locals a name in the debug
        /// symbols.
        /// </summary>
        private bool emitDebugInfo;

        /// <summary>
        /// Initializes a new instance of the ILGeneratorCodeGenerator class.
        /// </summary>
        /// <param name="ilGenerator">The underlying object that can generate CLR IL code.</param>
        /// <param name="emitDebugInfo">Whether local variable names are recorded.</param>
        public ICO(ILGenerator ilGenerator, bool emitDebugInfo)
        {
            // A null generator is rejected here, so no method below needs to check it again.
            if (ilGenerator == null)
                throw new ArgumentNullException(GNO.AI(35748));
            this.generator = ilGenerator;
            this.emitDebugInfo = emitDebugInfo;
        }



        // Stack operations:

        /// <summary>
        /// Emits a return instruction.
        /// </summary>
        public override void JI()
        {
            // The return is emitted through ZA, so both methods always write the same single ret
            // instruction.
            ZA();
        }

        /// <summary>
        /// Removes the value currently on top of the evaluation stack.
        /// </summary>
        public override void RI()
        {
            generator.Emit(OpCodes.Pop);
        }

        /// <summary>
        /// Copies the current topmost value on the evaluation stack, and then pushes the copy
        /// onto the evaluation stack.
        /// </summary>
        public override void CI()
        {
            generator.Emit(OpCodes.Dup);
        }



        // Labels:

        /// <summary>
        /// Returns a new jump label.
        /// </summary>
        /// <returns>A new jump label that can be passed to MarkLabel or to jump opcodes.</returns>
        public override YRO QI()
        {
            // Each call defines a fresh label on this generator; a label is only meaningful to the
            // generator that defined it.
            return new PRO(generator.DefineLabel());
        }

        /// <summary>
        /// Marks the current stream position with the specified label.
        /// </summary>
        /// <param name="label">The label to mark.</param>
        public override void WI(YRO label)
        {
            // Any label not made by QI, including null, is rejected, because only PRO carries the
            // emit label to mark.
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // A label should be marked once; the jumps that target it may be emitted before or
            // after this point.
            generator.MarkLabel(((PRO)label).AI);
        }



        // Jump operations:

        /// <summary>
        /// Unconditionally transfers control to a target instruction.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void OI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // Br uses the long branch form, so the target may sit at any distance in the stream.
            generator.Emit(OpCodes.Br, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction if value is false, a null reference
        /// (Nothing in Visual Basic), or zero.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void NI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // Brfalse pops one value and jumps when it is zero, null or false.
            generator.Emit(OpCodes.Brfalse, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction if value is true, not null, or non-zero.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void HI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            generator.Emit(OpCodes.Brtrue, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction if two values are equal.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void LI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            generator.Emit(OpCodes.Beq, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction when two unsigned integer values or
        /// floating-point values are not equal.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void VI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // The unsigned form is used, so unordered floats, such as a NaN operand, also take the
            // jump.
            generator.Emit(OpCodes.Bne_Un, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction if the first value is greater than the second value.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void YI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // Signed compare; for floats the jump is not taken when either value is NaN.
            generator.Emit(OpCodes.Bgt, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction when the first value is greater than the
        /// second value, when comparing unsigned integer values or unordered float values.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void BI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // Unsigned or unordered compare: a NaN operand makes the jump happen.
            generator.Emit(OpCodes.Bgt_Un, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction if the first value is greater than or
        /// equal to the second value.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void KI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            generator.Emit(OpCodes.Bge, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction when the first value is greater than or
        /// equal to the second value, when comparing unsigned integer values or unordered
        /// float values.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void EI(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            generator.Emit(OpCodes.Bge_Un, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction if the first value is less than the second value.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void UA(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // The first value is the one pushed earlier, the second is on top of the stack.
            generator.Emit(OpCodes.Blt, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction when the first value is less than the
        /// second value, when comparing unsigned integer values or unordered float values.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void IA(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            generator.Emit(OpCodes.Blt_Un, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction if the first value is less than or
        /// equal to the second value.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void SA(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            generator.Emit(OpCodes.Ble, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to a target instruction when the first value is less than or
        /// equal to the second value, when comparing unsigned integer values or unordered
        /// float values.
        /// </summary>
        /// <param name="label">The label to jump to.</param>
        public override void XA(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            generator.Emit(OpCodes.Ble_Un, ((PRO)label).AI);
        }

        /// <summary>
        /// Returns from the current method, pushing a return value if present from the callee's
        /// evaluation stack onto the caller's evaluation stack.
        /// </summary>
        public override void ZA()
        {
            generator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Implements a jump table.
        /// </summary>
        /// <param name="labels">A list of labels representing the jump table.</param>
        /// <remarks>The stack contains an unsigned int32.</remarks>
        public override void JA(YRO[] labels)
        {
            // A null array is refused, but a null element or a label not made by QI fails in the
            // cast below with an InvalidCastException.
            if (labels == null)
                throw new ArgumentNullException(GNO.AI(35778));



            // The wrapper labels are copied into emit labels in the same order, because the value
            // on the stack selects an entry by position.
            System.Reflection.Emit.Label[] ilLabels = new System.Reflection.Emit.Label[labels.Length];
            for (int i = 0; i < labels.Length; i++)
                ilLabels[i] = ((PRO)labels[i]).AI;
            // Switch pops an unsigned index; an index of labels.Length or more falls through to
            // the next instruction. For example, with 3 labels an index of 3 does not jump.
            generator.Emit(OpCodes.Switch, ilLabels);
        }



        // Local variable operations:

        /// <summary>
        /// Declares a local variable of the specified type and returns an object that can be
        /// passed to the local variable methods.
        /// </summary>
        /// <param name="type">The type of the local variable.</param>
        /// <param name="name">The name for the local variable, or null to not give the local a name.</param>
        /// <returns>The object representing the local variable.</returns>
        public override BRO RA(Type type, string name = null)
        {
            // Locals are only ever added; there is no call here that frees or reuses a slot.
            LocalBuilder local = generator.DeclareLocal(type);
            // A name is recorded only when debug info is on and a name is given; the KRO keeps the
            // name in either case.
            if (emitDebugInfo && name != null)
                local.SetLocalSymInfo(name);
            return new KRO(local, name);
        }

        /// <summary>
        /// Loads the value of the local variable with the specified index or object onto the
        /// stack.
        /// </summary>
        /// <param name="local">The local variable to load.</param>
        public override void CA(BRO local)
        {
            // Locals made by another generator type, or null, are rejected because only KRO holds
            // the LocalBuilder.
            if (!(local is KRO))
                throw new ArgumentNullException(GNO.AI(35791));
            // The emit API picks the short or long form of the opcode from the local's index.
            generator.Emit(OpCodes.Ldloc, ((KRO)local).GI);
        }

        /// <summary>
        /// Loads the address of the specified local variable onto the stack.
        /// </summary>
        /// <param name="local">The local variable to load.</param>
        public override void QA(BRO local)
        {
            if (!(local is KRO))
                throw new ArgumentNullException(GNO.AI(35791));
            generator.Emit(OpCodes.Ldloca, ((KRO)local).GI);
        }

        /// <summary>
        /// Replaces the value of a local variable with the value currently on top of the
        /// evaluation stack.
        /// </summary>
        /// <param name="local">The local variable to store.</param>
        public override void WA(BRO local)
        {
            if (!(local is KRO))
                throw new ArgumentNullException(GNO.AI(35791));
            generator.Emit(OpCodes.Stloc, ((KRO)local).GI);
        }



        // Argument operations:

        /// <summary>
        /// Loads an argument (referenced by a specified index value) onto the stack.
        /// </summary>
        /// <param name="index">The index of the argument to load.</param>
        public override void OA(int index)
        {
            // Negative indexes are rejected before any opcode is chosen.
            if (index < 0)
                throw new ArgumentOutOfRangeException(GNO.AI(12994));
            // Indexes 0 to 3 have their own one-byte opcodes, so no operand is written for them.
            switch (index)
            {
                case 0: generator.Emit(OpCodes.Ldarg_0); break;
                case 1: generator.Emit(OpCodes.Ldarg_1); break;
                case 2: generator.Emit(OpCodes.Ldarg_2); break;
                case 3: generator.Emit(OpCodes.Ldarg_3); break;
                default:
                    // Ldarg_S takes a one-byte operand, so 4 to 255 fit it; from 256 up the
                    // two-byte Ldarg form is used.
                    if (index < 256)
                        generator.Emit(OpCodes.Ldarg_S, (byte)index);
                    else
                        generator.Emit(OpCodes.Ldarg, (short)index);
                    break;
            }
        }

        /// <summary>
        /// Stores the value on top of the evaluation stack in the argument slot at a specified index.
        /// </summary>
        /// <param name="index">The index of the argument.</param>
        public override void NA(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException(GNO.AI(12994));

            // Starg has no single-opcode forms for small indexes, so the one-byte operand form
            // covers 0 to 255.
            if (index < 256)
                generator.Emit(OpCodes.Starg_S, (byte)index);
            else
                generator.Emit(OpCodes.Starg, (short)index);
        }



        // Constant loading operations:

        /// <summary>
        /// Pushes a null reference onto the evaluation stack.
        /// </summary>
        public override void HA()
        {
            generator.Emit(OpCodes.Ldnull);
        }

        /// <summary>
        /// Pushes an Int32 value onto the evaluation stack.
        /// </summary>
        /// <param name="number">The numeric value to push onto the evaluation stack.</param>
        public override void LA(int number)
        {
            // Values -1 to 8 have single-opcode forms with no operand.
            if (number >= -1 && number <= 8)
            {
                switch (number)
                {
                    case -1: generator.Emit(OpCodes.Ldc_I4_M1); break;
                    case 0: generator.Emit(OpCodes.Ldc_I4_0); break;
                    case 1: generator.Emit(OpCodes.Ldc_I4_1); break;
                    case 2: generator.Emit(OpCodes.Ldc_I4_2); break;
                    case 3: generator.Emit(OpCodes.Ldc_I4_3); break;
                    case 4: generator.Emit(OpCodes.Ldc_I4_4); break;
                    case 5: generator.Emit(OpCodes.Ldc_I4_5); break;
                    case 6: generator.Emit(OpCodes.Ldc_I4_6); break;
                    case 7: generator.Emit(OpCodes.Ldc_I4_7); break;
                    // The outer range test means every value reaching this switch matches one of
                    // its cases.
                    case 8: generator.Emit(OpCodes.Ldc_I4_8); break;
                }
            }
            else if (number >= -128 && number < 128)
                generator.Emit(OpCodes.Ldc_I4_S, (byte)number);
            else
                generator.Emit(OpCodes.Ldc_I4, number);
        }

        /// <summary>
        /// Pushes an Int64 value onto the evaluation stack.
        /// </summary>
        /// <param name="number">The numeric value to push onto the evaluation stack.</param>
        public override void VA(long number)
        {
            generator.Emit(OpCodes.Ldc_I8, number);
        }

        /// <summary>
        /// Pushes a floating-point value onto the evaluation stack.
        /// </summary>
        /// <param name="number">The numeric value to push onto the evaluation stack.</param>
        public override void YA(double number)
        {
            generator.Emit(OpCodes.Ldc_R8, number);
        }

        /// <summary>
        /// Pushes a string value onto the evaluation stack.
        /// </summary>
        /// <param name="text">The string value to push onto the evaluation stack.</param>
        public override void PA(string text)
        {
            // Ldstr pushes a reference to the given string.
            generator.Emit(OpCodes.Ldstr, text);
        }



        // Boolean comparison operations:

        /// <summary>
        /// Pops the top two values off the evaluation stack, and pushes 1 if the values
        /// are equal and 0 if they are not equal.
        /// </summary>
        public override void BA()
        {
            // Ceq pops two values and pushes an Int32 of 1 or 0, not a boolean branch.
            generator.Emit(OpCodes.Ceq);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, and pushes 1 if the first
        /// value is greater than the second value and 0 otherwise.
        /// </summary>
        public override void KA()
        {
            generator.Emit(OpCodes.Cgt);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack (performed on unsigned or
        /// unordered values), and pushes 1 if the first value is greater than the second
        /// value and 0 otherwise.
        /// </summary>
        public override void EA()
        {
            // Cgt_Un treats integers as unsigned and gives 1 when a float operand is NaN.
            generator.Emit(OpCodes.Cgt_Un);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, and pushes 1 if the first
        /// value is less than the second value and 0 otherwise.
        /// </summary>
        public override void UF()
        {
            generator.Emit(OpCodes.Clt);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack (performed on unsigned or
        /// unordered values), and pushes 1 if the first value is less than the second
        /// value and 0 otherwise.
        /// </summary>
        public override void AF()
        {
            // Clt_Un treats integers as unsigned and gives 1 when a float operand is NaN.
            generator.Emit(OpCodes.Clt_Un);
        }



        // Arithmetic operations:

        /// <summary>
        /// Pops the top two values off the evaluation stack, adds them together,
        /// and pushes the result back onto the evaluation stack.
        /// </summary>
        public override void FF()
        {
            generator.Emit(OpCodes.Add);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, subtracts the second from the
        /// first, and pushes the result back onto the evaluation stack.
        /// </summary>
        public override void MF()
        {
            generator.Emit(OpCodes.Sub);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, multiplies them together,
        /// and pushes the result back onto the evaluation stack.
        /// </summary>
        public override void GF()
        {
            generator.Emit(OpCodes.Mul);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, divides the first by the
        /// second, and pushes the result back onto the evaluation stack. Note that this is
        /// integer division for integer operands.
        /// </summary>
        public override void XF()
        {
            // Div is signed; an integer divisor of zero throws DivideByZeroException at run time.
            generator.Emit(OpCodes.Div);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, takes the remainder of
        /// dividing the first by the second, and pushes the result back onto the evaluation
        /// stack.
        /// </summary>
        public override void DF()
        {
            // Rem takes the sign of the dividend, so -7 rem 3 gives -1.
            generator.Emit(OpCodes.Rem);
        }

        /// <summary>
        /// Pushes the numeric negation of a value onto the evaluation stack. The numeric
        /// negation of an integral value is calculated by subtracting its value from 0.
        /// The numeric negation of a floating-point value is calculated by reversing the
        /// sign of the floating-point value.
        /// </summary>
        public override void TF()
        {
            // Integer negation wraps, so negating Int32.MinValue gives Int32.MinValue.
            generator.Emit(OpCodes.Neg);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, bitwise &amp;s them together,
        /// and pushes the result back onto the evaluation stack.
        /// </summary>
        public override void ZF()
        {
            generator.Emit(OpCodes.And);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, bitwise |s them together,
        /// and pushes the result back onto the evaluation stack.
        /// </summary>
        public override void JF()
        {
            generator.Emit(OpCodes.Or);
        }

        /// <summary>
        /// Pops the top two values off the evaluation stack, bitwise ^s them together,
        /// and pushes the result back onto the evaluation stack.
        /// </summary>
        public override void RF()
        {
            generator.Emit(OpCodes.Xor);
        }

        /// <summary>
        /// Pops the top value off the evaluation stack, bitwise complements it, and pushes
        /// the result back onto the evaluation stack.
        /// </summary>
        public override void CF()
        {
            generator.Emit(OpCodes.Not);
        }

        /// <summary>
        /// Pops the top value off the evaluation stack and shifts it left by the number of
        /// bits specified by an integreal parameter, and pushes the result back onto the stack.
        /// </summary>
        public override void QF()
        {
            // The shift amount is on top of the stack and the value to shift sits under it.
            generator.Emit(OpCodes.Shl);
        }

        /// <summary>
        /// Pops the top value off the evaluation stack and shifts it right by the number of
        /// bits specified by an Int32 parameter, and pushes the result back onto the stack.
        /// </summary>
        public override void WF()
        {
            // Shr keeps the sign bit, so -8 shifted right by 1 gives -4.
            generator.Emit(OpCodes.Shr);
        }

        /// <summary>
        /// Pops the top value off the evaluation stack (padding zeros to the left) and shifts
        /// it right by the number of bits specified by an Int32 parameter, and pushes the
        /// result back onto the stack.
        /// </summary>
        public override void OF()
        {
            // Shr_Un fills with zeros, so -8 shifted right by 1 as an Int32 gives 2147483644.
            generator.Emit(OpCodes.Shr_Un);
        }



        // Type conversion operations:

        /// <summary>
        /// Converts a value type to an object reference (type O).
        /// </summary>
        /// <param name="type">The .NET type of value being boxed.</param>
        public override void NF(Type type)
        {
            // Box is only valid for value types, so null and reference types are both refused
            // before emitting.
            if (type == null)
                throw new ArgumentNullException(GNO.AI(373));
            if (!type.IsValueType)
                throw new ArgumentException(GNO.AI(373));

            generator.Emit(OpCodes.Box, type);
        }

        /// <summary>
        /// Converts the boxed representation of a value type to its unboxed form. This is
        /// basically a safe form of pointer cast.
        /// </summary>
        /// <param name="type">The .NET type of value being unboxed.</param>
        public override void HF(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(GNO.AI(373));
            if (!type.IsValueType)
                throw new ArgumentException(GNO.AI(373));

            // Unbox pushes the address of the boxed value, not a copy of it; LF is the method that
            // pushes the value itself.
            generator.Emit(OpCodes.Unbox, type);
        }

        /// <summary>
        /// Converts the boxed representation of a type specified in the instruction to its
        /// unboxed form.
        /// </summary>
        /// <param name="type">The .NET type of value being unboxed.</param>
        public override void LF(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(GNO.AI(373));
            if (!type.IsValueType)
                throw new ArgumentException(GNO.AI(373));

            // Unbox_Any pushes a copy of the value rather than its address.
            generator.Emit(OpCodes.Unbox_Any, type);
        }

        /// <summary>
        /// Converts the value on top of the evaluation stack to Int32.
        /// </summary>
        public override void VF()
        {
            // Conv_I4 truncates without an overflow check; for example, 3.9 becomes 3.
            generator.Emit(OpCodes.Conv_I4);
        }

        /// <summary>
        /// Converts the value on top of the evaluation stack to unsigned Int32, and extends
        /// it to Int32.
        /// </summary>
        public override void PF()
        {
            // Conv_U4 keeps the low 32 bits, so the pushed value stays 32 bits wide.
            generator.Emit(OpCodes.Conv_U4);
        }

        /// <summary>
        /// Converts the value on top of the evaluation stack to Int64.
        /// </summary>
        public override void BF()
        {
            generator.Emit(OpCodes.Conv_I8);
        }

        /// <summary>
        /// Converts the value on top of the evaluation stack to unsigned Int64, and extends
        /// it to Int64.
        /// </summary>
        public override void KF()
        {
            // Conv_U8 zero-extends, so an Int32 of -1 becomes 4294967295.
            generator.Emit(OpCodes.Conv_U8);
        }

        /// <summary>
        /// Converts the value on top of the evaluation stack to Double.
        /// </summary>
        public override void EF()
        {
            generator.Emit(OpCodes.Conv_R8);
        }

        /// <summary>
        /// Converts an unsigned value on the top of the evaluation stack to Double.
        /// </summary>
        public override void IS()
        {
            // Conv_R_Un reads the integer as unsigned, so an Int32 of -1 becomes 4294967295.0.
            generator.Emit(OpCodes.Conv_R_Un);
        }



        // Method call operations:

        /// <summary>
        /// Creates a new object by calling the given constructor with the arguments on the
        /// stack, then pushes the new object onto the stack.
        /// </summary>
        /// <param name="constructor">The constructor to call.</param>
        public override void AS(ConstructorInfo constructor)
        {
            generator.Emit(OpCodes.Newobj, constructor);
        }

        /// <summary>
        /// Call a method.
        /// </summary>
        /// <param name="methodOrConstructor">The method or constructor to call.</param>
        /// <remarks>The return type of the method or constructor, if exists, is pushed onto
        /// the stack.</remarks>
        public override void FS(MethodBase methodOrConstructor)
        {
            // Constructors and methods need different Emit overloads, so the call is chosen by
            // runtime type; null and other MethodBase kinds throw.
            if (methodOrConstructor is ConstructorInfo)
                generator.Emit(OpCodes.Call, (ConstructorInfo)methodOrConstructor);
            else if (methodOrConstructor is MethodInfo)
                generator.Emit(OpCodes.Call, (MethodInfo)methodOrConstructor);
            else
                throw new InvalidOperationException(GNO.AI(35808));
        }

        /// <summary>
        /// Call a virtual method (one that can be overriden by a derived class).
        /// </summary>
        /// <param name="methodOrConstructor">The virtual method or constructor to call.</param>
        /// <remarks>The return type of the method or constructor, if exists, is pushed onto
        /// the stack.</remarks>
        public override void SS(MethodBase methodOrConstructor)
        {
            // Callvirt needs an instance to dispatch on, so null and static targets are refused
            // here.
            if (methodOrConstructor == null)
                throw new ArgumentNullException(GNO.AI(32325));
            // The same message key is passed for both the null case and the static case.
            if (methodOrConstructor.IsStatic)
                throw new ArgumentException(GNO.AI(32325));

            if (methodOrConstructor is ConstructorInfo)
                generator.Emit(OpCodes.Callvirt, (ConstructorInfo)methodOrConstructor);
            else if (methodOrConstructor is MethodInfo)
                generator.Emit(OpCodes.Callvirt, (MethodInfo)methodOrConstructor);
            else
                throw new InvalidOperationException(GNO.AI(35808));
        }

        /// <summary>
        /// Finds the value of a field in the object whose reference is currently on the
        /// evaluation stack.
        /// </summary>
        /// <param name="field">The field to load.</param>
        public override void MS(FieldInfo field)
        {
            if (field == null)
                throw new ArgumentNullException(GNO.AI(35303));

            // Static fields take no object reference, so which opcode is emitted decides whether
            // one must be on the stack.
            if (field.IsStatic)
                generator.Emit(OpCodes.Ldsfld, field);
            else
                generator.Emit(OpCodes.Ldfld, field);
        }

        /// <summary>
        /// Replace the value of a field in an object with a new value from the evaluation stack.
        /// </summary>
        /// <param name="field">The field to store.</param>
        public override void GS(FieldInfo field)
        {
            if (field == null)
                throw new ArgumentNullException(GNO.AI(35303));

            // For an instance field the object reference goes under the value; for a static one
            // only the value is on the stack.
            if (field.IsStatic)
                generator.Emit(OpCodes.Stsfld, field);
            else
                generator.Emit(OpCodes.Stfld, field);
        }



        // Type conversions and type tests:

        /// <summary>
        /// Attempts to cast an object passed by reference to the specified type.
        /// </summary>
        /// <param name="type">The .NET type to cast to.</param>
        /// <remarks>
        /// If the reference cannot be cast, an InvalidCastException is thrown at runtime.
        /// </remarks>
        public override void XS(Type type)
        {
            // Castclass lets null pass; any other reference of the wrong type throws at run time.
            generator.Emit(OpCodes.Castclass, type);
        }

        /// <summary>
        /// Tests whether an object reference (type O) is an instance of a particular class.
        /// </summary>
        /// <param name="type">The .NET type to check against.</param>
        public override void TS(Type type)
        {
            // Isinst pushes null instead of throwing when the type does not match.
            generator.Emit(OpCodes.Isinst, type);
        }



        // Metadata operations:

        /// <summary>
        /// Converts metadata token into a runtime handle.
        /// </summary>
        /// <param name="typeHandle">The type handle to load.</param>
        public override void ZS(Type typeHandle)
        {
            generator.Emit(OpCodes.Ldtoken, typeHandle);
        }

        /// <summary>
        /// Converts metadata token into a runtime handle.
        /// </summary>
        /// <param name="methodHandle">The method handle to load.</param>
        public override void ZS(MethodBase methodHandle)
        {
            // As in FS, a null or unknown MethodBase ends in InvalidOperationException.
            if (methodHandle is ConstructorInfo)
                generator.Emit(OpCodes.Ldtoken, (ConstructorInfo)methodHandle);
            else if (methodHandle is MethodInfo)
                generator.Emit(OpCodes.Ldtoken, (MethodInfo)methodHandle);
            else
                throw new InvalidOperationException(GNO.AI(35808));
        }

        /// <summary>
        /// Converts metadata token into a runtime handle.
        /// </summary>
        /// <param name="fieldHandle">The field handle to load.</param>
        public override void ZS(FieldInfo fieldHandle)
        {
            generator.Emit(OpCodes.Ldtoken, fieldHandle);
        }



        // Pointer operations:

        /// <summary>
        /// Pushes an unmanaged pointer (type native int) to the specified function onto
        /// the evaluation stack.
        /// </summary>
        /// <param name="method">The method to create a function pointer to.</param>
        /// <remarks>A method token is an unverifiable object reference that is acquired
        /// by ldftn or ldvirtftn.</remarks>
        public override void RS(MethodBase method)
        {
            if (method is ConstructorInfo)
                generator.Emit(OpCodes.Ldftn, (ConstructorInfo)method);
            else if (method is MethodInfo)
                generator.Emit(OpCodes.Ldftn, (MethodInfo)method);
            else
                throw new InvalidOperationException(GNO.AI(35808));
        }

        /// <summary>
        /// Pushes an unmanaged pointer (type native int) to an instance to the specified
        /// virutal function onto the evaluation stack.
        /// </summary>
        /// <param name="method">The virtual method to create a function pointer to.</param>
        /// <remarks>A method token is an unverifiable object reference that is acquired
        /// by ldftn or ldvirtftn.</remarks>
        public override void CS(MethodBase method)
        {
            // A null method skips the static check and then fails with InvalidOperationException
            // below.
            if (method != null)
                if (method.IsStatic)
                    throw new ArgumentException(GNO.AI(32325));

            // Ldvirtftn also pops an object reference, which must already be on the stack.
            if (method is ConstructorInfo)
                generator.Emit(OpCodes.Ldvirtftn, (ConstructorInfo)method);
            else if (method is MethodInfo)
                generator.Emit(OpCodes.Ldvirtftn, (MethodInfo)method);
            else
                throw new InvalidOperationException(GNO.AI(35808));
        }



        // Object creation and handling operations:

        /// <summary>
        /// Initializes each field of the value type at a specified address with a null
        /// reference or a 0 of the appropriate primitive type.
        /// </summary>
        /// <param name="type">The .NET type to initialize.</param>
        public override void QS(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(GNO.AI(373));

            // Initobj pops an address; it does not push the value or allocate anything.
            generator.Emit(OpCodes.Initobj, type);
        }



        // Array operations:

        /// <summary>
        /// Creates a new one-dimensional array whose elements are of a specific type.
        /// </summary>
        /// <param name="type">The type of the elements in the array.</param>
        /// <remarks>The array lower bound is assumed to be zero.</remarks>
        public override void WS(Type type)
        {
            // Newarr pops the element count from the stack.
            generator.Emit(OpCodes.Newarr, type);
        }

        /// <summary>
        /// Loads the value of an element of an array onto the evaluation stack.
        /// </summary>
        /// <param name="elementType">The type of the array element.</param>
        /// <remarks>The supplied index and array reference are popped from the evaluation
        /// stack at runtime. The value will be widened if necessary.</remarks>
        public override void NS(Type elementType)
        {
            // The typecode decides which opcode is used; enums report the typecode of their
            // underlying type.
            switch (Type.GetTypeCode(elementType))
            {
                case TypeCode.SByte:
                    generator.Emit(OpCodes.Ldelem_I1);
                    break;
                case TypeCode.Byte:
                    generator.Emit(OpCodes.Ldelem_U1);
                    break;
                case TypeCode.Int16:
                    generator.Emit(OpCodes.Ldelem_I2);
                    break;
                case TypeCode.UInt16:
                    generator.Emit(OpCodes.Ldelem_U2);
                    break;
                case TypeCode.Int32:
                // UInt32 shares the signed Int32 load; the bits are the same and only the sign is
                // read differently.
                case TypeCode.UInt32:
                    generator.Emit(OpCodes.Ldelem_I4);
                    break;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    generator.Emit(OpCodes.Ldelem_I8);
                    break;
                case TypeCode.Single:
                    generator.Emit(OpCodes.Ldelem_R4);
                    break;
                case TypeCode.Double:
                    generator.Emit(OpCodes.Ldelem_R8);
                    break;

                // Char, Boolean, String, decimal and structs all reach this branch.
                default:
                    // Reference types use Ldelem_Ref; value types use Ldelem with the type as
                    // operand.
                    if (elementType.IsClass)
                        generator.Emit(OpCodes.Ldelem_Ref);
                    else
                        generator.Emit(OpCodes.Ldelem, elementType);
                    break;
            }
        }

        /// <summary>
        /// Replaces the array element at a given index with the value on the evaluation stack, whose
        /// type is specified in the instruction.
        /// </summary>
        /// <param name="elementType">The type of the array element.</param>
        /// <remarks>The supplied value, index, and array reference are popped from the
        /// evaluation stack at runtime. The value will be narrowed if necessary.</remarks>
        public override void HS(Type elementType)
        {
            switch (Type.GetTypeCode(elementType))
            {
                case TypeCode.SByte:
                // Stelem_I1 stores the low 8 bits, which covers both signed and unsigned bytes.
                case TypeCode.Byte:
                    generator.Emit(OpCodes.Stelem_I1);
                    break;
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    generator.Emit(OpCodes.Stelem_I2);
                    break;
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    generator.Emit(OpCodes.Stelem_I4);
                    break;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    generator.Emit(OpCodes.Stelem_I8);
                    break;
                case TypeCode.Single:
                    generator.Emit(OpCodes.Stelem_R4);
                    break;
                case TypeCode.Double:
                    generator.Emit(OpCodes.Stelem_R8);
                    break;

                // Char, Boolean and other value types reach the typed Stelem here.
                default:
                    if (elementType.IsClass)
                        generator.Emit(OpCodes.Stelem_Ref);
                    else
                        generator.Emit(OpCodes.Stelem, elementType);
                    break;
            }
        }

        /// <summary>
        /// Pushes the number of elements of a zero-based, one-dimensional array onto the evaluation stack.
        /// </summary>
        /// <remarks>The array reference is popped from the evaluation stack.</remarks>
        public override void LS()
        {
            // Ldlen pushes a native unsigned int, which is often followed by a conversion to
            // Int32.
            generator.Emit(OpCodes.Ldlen);
        }



        // Exception handling operations:

        /// <summary>
        /// Throws the exception object currently on the evaluation stack.
        /// </summary>
        public override void VS()
        {
            generator.Emit(OpCodes.Throw);
        }

        /// <summary>
        /// Rethrows the current exception.
        /// </summary>
        public override void YS()
        {
            // Rethrow is only valid inside a catch handler.
            generator.Emit(OpCodes.Rethrow);
        }

        /// <summary>
        /// Begins a try block.
        /// </summary>
        public override void PS()
        {
            // This opens a block that must be closed by BS after its handlers.
            generator.BeginExceptionBlock();
        }

        /// <summary>
        /// Ends a try block.
        /// </summary>
        public override void BS()
        {
            // EndExceptionBlock closes the block and emits the leave to its end label.
            generator.EndExceptionBlock();
        }

        /// <summary>
        /// Begins a catch block.
        /// </summary>
        /// <param name="exceptionType">The type of exception to be caught.</param>
        public override void KS(Type exceptionType)
        {
            // Starting a catch also ends the try body or the handler before it.
            generator.BeginCatchBlock(exceptionType);
        }

        /// <summary>
        /// Begins a finally block.
        /// </summary>
        public override void ES()
        {
            generator.BeginFinallyBlock();
        }

        /// <summary>
        /// Begins an exception block for a filtered exception.
        /// </summary>
        public override void UM()
        {
            // The filter code should finish with SM before the handler begins.
            generator.BeginExceptFilterBlock();
        }

        /// <summary>
        /// Begin an exception fault block in the Microsoft intermediate language (MSIL) stream.
        /// </summary>
        public override void IM()
        {
            generator.BeginFaultBlock();
        }

        /// <summary>
        /// Transfers control from the try or catch block.
        /// </summary>
        /// <param name="label">The label to jump to. The destination must be outside the
        /// current protected or handler block.</param>
        public override void AM(YRO label)
        {
            if (!(label is PRO))
                throw new ArgumentNullException(GNO.AI(35767));
            // Leave empties the evaluation stack and runs finally blocks on the way out.
            generator.Emit(OpCodes.Leave, ((PRO)label).AI);
        }

        /// <summary>
        /// Transfers control to the finally or fault block.
        /// </summary>
        public override void FM()
        {
            // Endfinally ends a finally or fault handler.
            generator.Emit(OpCodes.Endfinally);
        }

        /// <summary>
        /// Transfers control from the filter clause of an exception back to the Common
        /// Language Runtime, where the exception is handled.
        /// </summary>
        public override void SM()
        {
            generator.Emit(OpCodes.Endfilter);
        }



        // Miscelaneous operations:

        /// <summary>
        /// Signals the Common Language Infrastructure (CLI) to inform the debugger that
        /// a break point has been tripped.
        /// </summary>
        public override void MM()
        {
            generator.Emit(OpCodes.Break);
        }

        /// <summary>
        /// Specify the symbol document (source file) that subsequent instructions refer to.
        /// </summary>
        public override void GM(ISymbolDocumentWriter document, int startLine, int startColumn, int endLine, int endColumn)
        {
            // The emit API records sequence points only when the module keeps debug symbols.
            generator.MarkSequencePoint(document, startLine, startColumn, endLine, endColumn);
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public override void XM()
        {
            generator.Emit(OpCodes.Nop);
        }
	}
}
