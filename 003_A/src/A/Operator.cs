using System.Collections.Generic;

namespace A
{
	/// <summary>
	/// Represents an operator together with its tokens, precedence and operands.
	/// </summary>
	sealed class Operator
	{
		/// <summary>
		/// Gets the type of operator.
		/// </summary>
		public HAL Type { get; private set; }
		/// <summary>
		/// Gets the token that identifies the operator.
		/// </summary>
		public CZL Token { get; private set; }
		/// <summary>
		/// Gets the secondary token, or null.
		/// </summary>
		public CZL SecondaryToken { get; private set; }
		/// <summary>
		/// Gets the operator precedence.
		/// </summary>
		public int Precedence { get; private set; }
		/// <summary>
		/// Gets the precedence of the right-hand operand.
		/// </summary>
		public int RHSPrecedence { get; private set; }
		/// <summary>
		/// Gets the precedence of the secondary right-hand operand.
		/// </summary>
		public int SecondaryRHSPrecedence { get; private set; }
		/// <summary>
		/// Gets the operator association.
		/// </summary>
		public VAL Associativity { get; private set; }
		/// <summary>
		/// Gets a value that indicates whether the operator has a left-hand operand.
		/// </summary>
		public bool HasLHSOperand { get; private set; }
		/// <summary>
		/// Gets a value that indicates whether the operator has a right-hand operand.
		/// </summary>
		public bool HasRHSOperand { get; private set; }
		/// <summary>
		/// Gets a value that indicates whether the operator has a secondary right-hand operand.
		/// </summary>
		public bool HasSecondaryRHSOperand { get; private set; }
		/// <summary>
		/// Gets a value that indicates whether the right-hand operand may be left out.
		/// </summary>
		public bool IsRHSOperandOptional { get; private set; }

		// Constructors ////////////////////////////////////////////////////////////

		private Operator(CZL token, int precedence, IAL placeholders, VAL associativity, HAL type, CZL secondaryToken = null, int secondaryPrecedence = - 1)
		{
			if (token == null)
			{
				throw new System.ArgumentNullException(LJM.EE(43232));
			}
			// This test runs after the null check, so a missing secondary token can never match
			// here.
			if (token == secondaryToken)
			{
				throw new System.ArgumentException(LJM.EE(43243));
			}
			// Placeholders must share at least one flag with IAL.NE, or the operator is rejected.
			if ((placeholders & IAL.NE) == 0)
			{
				throw new System.ArgumentException(LJM.EE(43330));
			}
			// The IAL.WE and IAL.VE flags are only accepted together with a secondary token.
			if (secondaryToken == null && (placeholders & IAL.WE) != 0)
			{
				throw new System.ArgumentException(LJM.EE(43417));
			}
			if (secondaryToken == null && (placeholders & IAL.VE) != 0)
			{
				throw new System.ArgumentException(LJM.EE(43567));
			}
			// An optional right-hand operand (IAL.VE) requires IAL.RE, so HasRHSOperand is always
			// true when IsRHSOperandOptional is.
			if ((placeholders & IAL.VE) != 0 && (placeholders & IAL.RE) == 0)
			{
				throw new System.ArgumentException(LJM.EE(43717));
			}

			// Set instance properties
			this.Token = token;
			this.HasLHSOperand = ((placeholders & IAL.JE) != 0);
			this.HasRHSOperand = ((placeholders & IAL.RE) != 0);
			this.Associativity = associativity;
			this.Type = type;
			this.SecondaryToken = secondaryToken;
			this.HasSecondaryRHSOperand = ((placeholders & IAL.WE) != 0);
			this.IsRHSOperandOptional = ((placeholders & IAL.VE) != 0);
			// All three precedences start equal, and the default secondaryPrecedence of -1 leaves
			// them that way.
			this.RHSPrecedence = this.SecondaryRHSPrecedence = this.Precedence = precedence;
			// A secondary precedence only replaces the precedence of operands the operator
			// actually has. For example, with precedence 18 and secondary 0, RHSPrecedence becomes
			// 0 if there is a right-hand operand, while SecondaryRHSPrecedence stays 18 unless
			// there is a secondary operand.
			if (secondaryPrecedence >= 0)
			{
				if (this.HasRHSOperand)
				{
					this.RHSPrecedence = secondaryPrecedence;
				}
			}
			if (secondaryPrecedence >= 0 && this.HasSecondaryRHSOperand)
			{
				this.SecondaryRHSPrecedence = secondaryPrecedence;
			}

			// Add this instance to the look-up list
			allOperators.Add(this);  // note: static member
		}
		/// <summary>
		/// Static fields are initialized in textual order, so this list must stay declared above
		/// the operator instances. If it were declared below them, it would still be null when each
		/// constructor calls Add, and type initialization would fail. The constructor is private,
		/// so the list holds exactly the fields below, in declaration order.
		/// </summary>
		private static List<Operator> allOperators = new List<Operator>();

		// Instances ///////////////////////////////////////////////////////////////
		
		// note: in order of precedence from high to low
		public static readonly Operator Grouping = new Operator(OZL.XF, 18, IAL.RE, VAL.JE, HAL.JE, OZL.ZF, 0);
		public static readonly Operator Index = new Operator(OZL.AF, 17, IAL.NE, VAL.JE, HAL.EE, OZL.YF, 0);
		public static readonly Operator MemberAccess = new Operator(OZL.UW, 17, IAL.NE, VAL.JE, HAL.RE);
		/// <summary>
		/// FunctionCall shares both tokens with Grouping. Plus/Add, Minus/Subtract and the
		/// increment and decrement pairs also share tokens, so a token alone does not pick one
		/// entry. These entries differ only in their placeholders.
		/// </summary>
		public static readonly Operator FunctionCall = new Operator(OZL.XF, 17, IAL.JE | IAL.RE | IAL.VE, VAL.JE, HAL.FE, OZL.ZF, 0);
		public static readonly Operator New = new Operator(LZL.BE, 16, IAL.RE, VAL.EE, HAL.NE);
		public static readonly Operator PostIncrement = new Operator(OZL.QN, 15, IAL.JE, VAL.JE, HAL.WE);
		public static readonly Operator PostDecrement = new Operator(OZL.ON, 15, IAL.JE, VAL.JE, HAL.DE);
		public static readonly Operator Delete = new Operator(LZL.IE, 14, IAL.RE, VAL.EE, HAL.VE);
		public static readonly Operator Void = new Operator(LZL.YE, 14, IAL.RE, VAL.EE, HAL.IE);
		public static readonly Operator Typeof = new Operator(LZL.ZE, 14, IAL.RE, VAL.EE, HAL.HE);
		public static readonly Operator PreIncrement = new Operator(OZL.QN, 14, IAL.RE, VAL.EE, HAL.KE);
		public static readonly Operator PreDecrement = new Operator(OZL.ON, 14, IAL.RE, VAL.EE, HAL.LE);
		public static readonly Operator Plus = new Operator(OZL.LN, 14, IAL.RE, VAL.EE, HAL.ME);
		public static readonly Operator Minus = new Operator(OZL.MN, 14, IAL.RE, VAL.EE, HAL.PE);
		public static readonly Operator BitwiseNot = new Operator(OZL.ZN, 14, IAL.RE, VAL.EE, HAL.UE);
		public static readonly Operator LogicalNot = new Operator(OZL.AN, 14, IAL.RE, VAL.EE, HAL.QE);
		public static readonly Operator Multiply = new Operator(OZL.PN, 13, IAL.NE, VAL.JE, HAL.OE);
		public static readonly Operator Divide = new Operator(OZL.QW, 13, IAL.NE, VAL.JE, HAL.BE);
		public static readonly Operator Modulo = new Operator(OZL.UN, 13, IAL.NE, VAL.JE, HAL.SE);
		public static readonly Operator Add = new Operator(OZL.LN, 12, IAL.NE, VAL.JE, HAL.GE);
		public static readonly Operator Subtract = new Operator(OZL.MN, 12, IAL.NE, VAL.JE, HAL.CE);
		public static readonly Operator LeftShift = new Operator(OZL.BN, 11, IAL.NE, VAL.JE, HAL.TE);
		public static readonly Operator SignedRightShift = new Operator(OZL.SN, 11, IAL.NE, VAL.JE, HAL.XE);
		public static readonly Operator UnsignedRightShift = new Operator(OZL.GN, 11, IAL.NE, VAL.JE, HAL.ZE);
		public static readonly Operator LessThan = new Operator(OZL.RN, 10, IAL.NE, VAL.JE, HAL.AE);
		public static readonly Operator LessThanOrEqual = new Operator(OZL.NN, 10, IAL.NE, VAL.JE, HAL.YE);
		public static readonly Operator GreaterThan = new Operator(OZL.FN, 10, IAL.NE, VAL.JE, HAL.JR);
		public static readonly Operator GreaterThanOrEqual = new Operator(OZL.WN, 10, IAL.NE, VAL.JE, HAL.ER);
		public static readonly Operator InstanceOf = new Operator(LZL.OE, 10, IAL.NE, VAL.JE, HAL.RR);
		public static readonly Operator In = new Operator(LZL.QE, 10, IAL.NE, VAL.JE, HAL.FR);
		public static readonly Operator Equal = new Operator(OZL.DN, 9, IAL.NE, VAL.JE, HAL.NR);
		public static readonly Operator NotEqual = new Operator(OZL.VN, 9, IAL.NE, VAL.JE, HAL.WR);
		public static readonly Operator StrictlyEqual = new Operator(OZL.HN, 9, IAL.NE, VAL.JE, HAL.DR);
		public static readonly Operator StrictlyNotEqual = new Operator(OZL.KN, 9, IAL.NE, VAL.JE, HAL.VR);
		public static readonly Operator BitwiseAnd = new Operator(OZL.CN, 8, IAL.NE, VAL.JE, HAL.IR);
		public static readonly Operator BitwiseXor = new Operator(OZL.XN, 7, IAL.NE, VAL.JE, HAL.HR);
		public static readonly Operator BitwiseOr = new Operator(OZL.TN, 6, IAL.NE, VAL.JE, HAL.KR);
		public static readonly Operator LogicalAnd = new Operator(OZL.YN, 5, IAL.NE, VAL.JE, HAL.LR);
		public static readonly Operator LogicalOr = new Operator(OZL.JW, 4, IAL.NE, VAL.JE, HAL.MR);
		public static readonly Operator Conditional = new Operator(OZL.EW, 3, IAL.DE, VAL.EE, HAL.PR, OZL.RW, 2);
		public static readonly Operator Assignment = new Operator(OZL.FW, 2, IAL.NE, VAL.EE, HAL.UR);
		public static readonly Operator CompoundAdd = new Operator(OZL.NW, 2, IAL.NE, VAL.EE, HAL.QR);
		public static readonly Operator CompoundBitwiseAnd = new Operator(OZL.LW, 2, IAL.NE, VAL.EE, HAL.OR);
		public static readonly Operator CompoundBitwiseOr = new Operator(OZL.MW, 2, IAL.NE, VAL.EE, HAL.BR);
		public static readonly Operator CompoundBitwiseXor = new Operator(OZL.PW, 2, IAL.NE, VAL.EE, HAL.SR);
		public static readonly Operator CompoundDivide = new Operator(OZL.OW, 2, IAL.NE, VAL.EE, HAL.GR);
		public static readonly Operator CompoundLeftShift = new Operator(OZL.VW, 2, IAL.NE, VAL.EE, HAL.CR);
		public static readonly Operator CompoundModulo = new Operator(OZL.DW, 2, IAL.NE, VAL.EE, HAL.TR);
		public static readonly Operator CompoundMultiply = new Operator(OZL.IW, 2, IAL.NE, VAL.EE, HAL.XR);
		public static readonly Operator CompoundSignedRightShift = new Operator(OZL.HW, 2, IAL.NE, VAL.EE, HAL.ZR);
		public static readonly Operator CompoundSubtract = new Operator(OZL.WW, 2, IAL.NE, VAL.EE, HAL.AR);
		public static readonly Operator CompoundUnsignedRightShift = new Operator(OZL.KW, 2, IAL.NE, VAL.EE, HAL.YR);
		public static readonly Operator Comma = new Operator(OZL.EN, 1, IAL.NE, VAL.JE, HAL.JF);

		// Methods /////////////////////////////////////////////////////////////////

		/// <summary>
		/// Determines whether this operator can take the specified number of operands.
		/// </summary>
		/// <param name="operandCount">The number of operands.</param>
		/// <returns>true if this operator can take the specified number of operands; otherwise, false.</returns>
		public bool IsValidNumberOfOperands(int operandCount)
		{
			// When the right-hand operand is optional, the counts with and without it are both
			// accepted. For example, FunctionCall has a left-hand operand and an optional
			// right-hand one, so 1 or 2 operands are valid.
			if (this.IsRHSOperandOptional)
			{
				return (operandCount == ((this.HasLHSOperand ? 1 : 0) + (this.HasSecondaryRHSOperand ? 1 : 0))
							|| operandCount == ((this.HasLHSOperand ? 1 : 0) + 1 + (this.HasSecondaryRHSOperand ? 1 : 0))
						);
			}
			// Otherwise only the exact count is valid. For an operator with an optional operand,
			// OperandCount equals the larger of its two accepted counts.
			return (operandCount == ((this.HasLHSOperand ? 1 : 0) + (this.HasRHSOperand ? 1 : 0) + (this.HasSecondaryRHSOperand ? 1 : 0)));
		}

		// Properties //////////////////////////////////////////////////////////////

		/// <summary>
		/// Gets the number of operands taken by this operator, including an optional one.
		/// </summary>
		public int OperandCount { get { return (this.HasLHSOperand ? 1 : 0) + (this.HasRHSOperand ? 1 : 0) + (this.HasSecondaryRHSOperand ? 1 : 0); } }

		/// <summary>
		/// Gets a sequence containing all available operators.
		/// </summary>
		public static IEnumerable<Operator> AllOperators { get { return allOperators; } }
	}
}
