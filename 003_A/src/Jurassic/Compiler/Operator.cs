using System;
using System.Collections.Generic;

namespace Jurassic.Compiler
{
    /// <summary>
    /// Represents an operator used in an expression.
    /// </summary>
    sealed class Operator
    {
        #region Member Variables

        /// <summary>
        /// The list of all operators.
        /// </summary>
        private static List<Operator> allOperators = new List<Operator>();

        /// <summary>
        /// Grouping
        /// </summary>
        public static readonly Operator Grouping = new Operator(PunctuatorToken.LeftParenthesis, 18, OperatorFlags.HasRHSOperand, Associativity.LeftToRight, OperatorType.Grouping, PunctuatorToken.RightParenthesis, 0);

        /// <summary>
        /// Index
        /// </summary>
        public static readonly Operator Index = new Operator(PunctuatorToken.LeftBracket, 17, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Index, PunctuatorToken.RightBracket, 0);

        /// <summary>
        /// Member access
        /// </summary>
        public static readonly Operator MemberAccess = new Operator(PunctuatorToken.Dot, 17, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.MemberAccess);

        /// <summary>
        /// Function call (the arguments are optional)
        /// </summary>
        public static readonly Operator FunctionCall = new Operator(PunctuatorToken.LeftParenthesis, 17, OperatorFlags.HasLHSOperand | OperatorFlags.HasRHSOperand | OperatorFlags.OptionalRHSOperand, Associativity.LeftToRight, OperatorType.FunctionCall, PunctuatorToken.RightParenthesis, 0);

        /// <summary>
        /// Object creation
        /// </summary>
        public static readonly Operator New = new Operator(KeywordToken.New, 16, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.New);

        /// <summary>
        /// Postfix increment
        /// </summary>
        public static readonly Operator PostIncrement = new Operator(PunctuatorToken.Increment, 15, OperatorFlags.HasLHSOperand, Associativity.LeftToRight, OperatorType.PostIncrement);

        /// <summary>
        /// Postfix decrement
        /// </summary>
        public static readonly Operator PostDecrement = new Operator(PunctuatorToken.Decrement, 15, OperatorFlags.HasLHSOperand, Associativity.LeftToRight, OperatorType.PostDecrement);

        /// <summary>
        /// Delete
        /// </summary>
        public static readonly Operator Delete = new Operator(KeywordToken.Delete, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.Delete);

        /// <summary>
        /// Void
        /// </summary>
        public static readonly Operator Void = new Operator(KeywordToken.Void, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.Void);

        /// <summary>
        /// Typeof
        /// </summary>
        public static readonly Operator Typeof = new Operator(KeywordToken.Typeof, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.Typeof);

        /// <summary>
        /// Prefix increment
        /// </summary>
        public static readonly Operator PreIncrement = new Operator(PunctuatorToken.Increment, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.PreIncrement);

        /// <summary>
        /// Prefix decrement
        /// </summary>
        public static readonly Operator PreDecrement = new Operator(PunctuatorToken.Decrement, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.PreDecrement);

        /// <summary>
        /// Unary plus
        /// </summary>
        public static readonly Operator Plus = new Operator(PunctuatorToken.Plus, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.Plus);

        /// <summary>
        /// Unary minus
        /// </summary>
        public static readonly Operator Minus = new Operator(PunctuatorToken.Minus, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.Minus);

        /// <summary>
        /// Bitwise not
        /// </summary>
        public static readonly Operator BitwiseNot = new Operator(PunctuatorToken.BitwiseNot, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.BitwiseNot);

        /// <summary>
        /// Logical not
        /// </summary>
        public static readonly Operator LogicalNot = new Operator(PunctuatorToken.LogicalNot, 14, OperatorFlags.HasRHSOperand, Associativity.RightToLeft, OperatorType.LogicalNot);

        /// <summary>
        /// Multiply
        /// </summary>
        public static readonly Operator Multiply = new Operator(PunctuatorToken.Multiply, 13, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Multiply);

        /// <summary>
        /// Divide
        /// </summary>
        public static readonly Operator Divide = new Operator(PunctuatorToken.Divide, 13, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Divide);

        /// <summary>
        /// Modulo
        /// </summary>
        public static readonly Operator Modulo = new Operator(PunctuatorToken.Modulo, 13, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Modulo);

        /// <summary>
        /// Add
        /// </summary>
        public static readonly Operator Add = new Operator(PunctuatorToken.Plus, 12, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Add);

        /// <summary>
        /// Subtract
        /// </summary>
        public static readonly Operator Subtract = new Operator(PunctuatorToken.Minus, 12, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Subtract);

        /// <summary>
        /// Left shift
        /// </summary>
        public static readonly Operator LeftShift = new Operator(PunctuatorToken.LeftShift, 11, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.LeftShift);

        /// <summary>
        /// Signed right shift
        /// </summary>
        public static readonly Operator SignedRightShift = new Operator(PunctuatorToken.SignedRightShift, 11, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.SignedRightShift);

        /// <summary>
        /// Unsigned right shift
        /// </summary>
        public static readonly Operator UnsignedRightShift = new Operator(PunctuatorToken.UnsignedRightShift, 11, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.UnsignedRightShift);

        /// <summary>
        /// Less than
        /// </summary>
        public static readonly Operator LessThan = new Operator(PunctuatorToken.LessThan, 10, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.LessThan);

        /// <summary>
        /// Greater than
        /// </summary>
        public static readonly Operator GreaterThan = new Operator(PunctuatorToken.GreaterThan, 10, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.GreaterThan);

        /// <summary>
        /// Less than or equal
        /// </summary>
        public static readonly Operator LessThanOrEqual = new Operator(PunctuatorToken.LessThanOrEqual, 10, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.LessThanOrEqual);

        /// <summary>
        /// Greater than or equal
        /// </summary>
        public static readonly Operator GreaterThanOrEqual = new Operator(PunctuatorToken.GreaterThanOrEqual, 10, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.GreaterThanOrEqual);

        /// <summary>
        /// Instance of
        /// </summary>
        public static readonly Operator InstanceOf = new Operator(KeywordToken.InstanceOf, 10, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.InstanceOf);

        /// <summary>
        /// In
        /// </summary>
        public static readonly Operator In = new Operator(KeywordToken.In, 10, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.In);

        /// <summary>
        /// Equal
        /// </summary>
        public static readonly Operator Equal = new Operator(PunctuatorToken.Equality, 9, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Equal);

        /// <summary>
        /// Not equal
        /// </summary>
        public static readonly Operator NotEqual = new Operator(PunctuatorToken.Inequality, 9, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.NotEqual);

        /// <summary>
        /// Strictly equal
        /// </summary>
        public static readonly Operator StrictlyEqual = new Operator(PunctuatorToken.StrictEquality, 9, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.StrictlyEqual);

        /// <summary>
        /// Strictly not equal
        /// </summary>
        public static readonly Operator StrictlyNotEqual = new Operator(PunctuatorToken.StrictInequality, 9, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.StrictlyNotEqual);

        /// <summary>
        /// Bitwise and
        /// </summary>
        public static readonly Operator BitwiseAnd = new Operator(PunctuatorToken.BitwiseAnd, 8, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.BitwiseAnd);

        /// <summary>
        /// Bitwise exclusive or
        /// </summary>
        public static readonly Operator BitwiseXor = new Operator(PunctuatorToken.BitwiseXor, 7, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.BitwiseXor);

        /// <summary>
        /// Bitwise or
        /// </summary>
        public static readonly Operator BitwiseOr = new Operator(PunctuatorToken.BitwiseOr, 6, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.BitwiseOr);

        /// <summary>
        /// Logical and
        /// </summary>
        public static readonly Operator LogicalAnd = new Operator(PunctuatorToken.LogicalAnd, 5, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.LogicalAnd);

        /// <summary>
        /// Logical or
        /// </summary>
        public static readonly Operator LogicalOr = new Operator(PunctuatorToken.LogicalOr, 4, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.LogicalOr);

        /// <summary>
        /// Conditional
        /// </summary>
        public static readonly Operator Conditional = new Operator(PunctuatorToken.Conditional, 3, OperatorFlags.Ternary, Associativity.RightToLeft, OperatorType.Conditional, PunctuatorToken.Colon, 2);

        /// <summary>
        /// Assignment
        /// </summary>
        public static readonly Operator Assignment = new Operator(PunctuatorToken.Assignment, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.Assignment);

        /// <summary>
        /// Compound add
        /// </summary>
        public static readonly Operator CompoundAdd = new Operator(PunctuatorToken.CompoundAdd, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundAdd);

        /// <summary>
        /// Compound subtract
        /// </summary>
        public static readonly Operator CompoundSubtract = new Operator(PunctuatorToken.CompoundSubtract, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundSubtract);

        /// <summary>
        /// Compound multiply
        /// </summary>
        public static readonly Operator CompoundMultiply = new Operator(PunctuatorToken.CompoundMultiply, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundMultiply);

        /// <summary>
        /// Compound divide
        /// </summary>
        public static readonly Operator CompoundDivide = new Operator(PunctuatorToken.CompoundDivide, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundDivide);

        /// <summary>
        /// Compound modulo
        /// </summary>
        public static readonly Operator CompoundModulo = new Operator(PunctuatorToken.CompoundModulo, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundModulo);

        /// <summary>
        /// Compound left shift
        /// </summary>
        public static readonly Operator CompoundLeftShift = new Operator(PunctuatorToken.CompoundLeftShift, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundLeftShift);

        /// <summary>
        /// Compound signed right shift
        /// </summary>
        public static readonly Operator CompoundSignedRightShift = new Operator(PunctuatorToken.CompoundSignedRightShift, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundSignedRightShift);

        /// <summary>
        /// Compound unsigned right shift
        /// </summary>
        public static readonly Operator CompoundUnsignedRightShift = new Operator(PunctuatorToken.CompoundUnsignedRightShift, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundUnsignedRightShift);

        /// <summary>
        /// Compound bitwise and
        /// </summary>
        public static readonly Operator CompoundBitwiseAnd = new Operator(PunctuatorToken.CompoundBitwiseAnd, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundBitwiseAnd);

        /// <summary>
        /// Compound bitwise exclusive or
        /// </summary>
        public static readonly Operator CompoundBitwiseXor = new Operator(PunctuatorToken.CompoundBitwiseXor, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundBitwiseXor);

        /// <summary>
        /// Compound bitwise or
        /// </summary>
        public static readonly Operator CompoundBitwiseOr = new Operator(PunctuatorToken.CompoundBitwiseOr, 2, OperatorFlags.Binary, Associativity.RightToLeft, OperatorType.CompoundBitwiseOr);

        /// <summary>
        /// Comma (lowest precedence)
        /// </summary>
        public static readonly Operator Comma = new Operator(PunctuatorToken.Comma, 1, OperatorFlags.Binary, Associativity.LeftToRight, OperatorType.Comma);

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new operator instance.
        /// </summary>
        /// <param name="token"> The token that corresponds to this operator. </param>
        /// <param name="precedence"> The precedence of the operator (a higher number means a higher precedence level). </param>
        /// <param name="flags"> Describes the operands of the operator. </param>
        /// <param name="associativity"> Whether the operator groups left-to-right or right-to-left. </param>
        /// <param name="type"> The type of the operator. </param>
        /// <param name="secondaryToken"> The token that ends or separates the operands, if any. </param>
        /// <param name="rhsPrecedence"> The precedence used for the right-hand operands, or a negative number to use <paramref name="precedence"/>. </param>
        private Operator(Token token, int precedence, OperatorFlags flags, Associativity associativity, OperatorType type, Token secondaryToken = null, int rhsPrecedence = -1)
        {
            // Validate the parameters.
            if (token == null)
                throw new ArgumentNullException(EncodedStrings.Get(43232));
            // Reference equality, so the opening token can never double as its own closing token.
            // Grouping and FunctionCall share LeftParenthesis as the opening token, which is
            // allowed here; only the operand layout tells them apart.
            if (object.ReferenceEquals(token, secondaryToken))
                throw new ArgumentException(EncodedStrings.Get(43243));
            // Flags must share at least one bit with OperatorFlags.Binary, otherwise the operator
            // is rejected. Every entry in the table must pass this, or the static initializer
            // throws.
            if ((flags & OperatorFlags.Binary) == 0)
                throw new ArgumentException(EncodedStrings.Get(43330));
            // A secondary right-hand operand has to be separated by a secondary token (such as the
            // Colon of Conditional), so it is rejected without one.
            if (secondaryToken == null && (flags & OperatorFlags.HasSecondaryRHSOperand) != 0)
                throw new ArgumentException(EncodedStrings.Get(43417));
            // An optional right-hand operand is only allowed when a secondary token closes it, as
            // with FunctionCall and RightParenthesis. The secondary token then marks where the
            // empty operand ends.
            if (secondaryToken == null && (flags & OperatorFlags.OptionalRHSOperand) != 0)
                throw new ArgumentException(EncodedStrings.Get(43567));
            // Optional only makes sense for a right-hand operand that exists.
            // IsValidNumberOfOperands relies on this when it counts the right-hand operand as one
            // extra.
            if ((flags & OperatorFlags.OptionalRHSOperand) != 0 && (flags & OperatorFlags.HasRHSOperand) == 0)
                throw new ArgumentException(EncodedStrings.Get(43717));

            // Initialize the instance.
            this.Token = token;
            // Each flag is reduced to a bool once here, so later code never tests the raw flags.
            this.HasLHSOperand = (flags & OperatorFlags.HasLHSOperand) != 0;
            // For Grouping this is the only operand flag set, so OperandCount is 1.
            this.HasRHSOperand = (flags & OperatorFlags.HasRHSOperand) != 0;
            // RightToLeft entries are the prefix operators, Conditional and the assignments.
            // Everything else in the table is LeftToRight.
            this.Associativity = associativity;
            // The same Token can map to several entries (Plus to Plus and Add, Increment to
            // PreIncrement and PostIncrement). Type is what keeps them distinct.
            this.Type = type;
            // Null when the operator has no closing or separating token. The checks above
            // guarantee it is non-null whenever an optional or secondary right-hand operand is
            // flagged.
            this.SecondaryToken = secondaryToken;
            // Only an operator with a secondary token can get here with this set, because of the
            // check above.
            this.HasSecondaryRHSOperand = (flags & OperatorFlags.HasSecondaryRHSOperand) != 0;
            // Stays false unless HasRHSOperand is also true, because of the check above.
            this.RHSOperandIsOptional = (flags & OperatorFlags.OptionalRHSOperand) != 0;
            // All three precedences start equal to the operator's own precedence, so an operator
            // without an override parses each operand at its own level.
            this.Precedence = this.RHSPrecedence = this.SecondaryRHSPrecedence = precedence;
            // The override only touches an operand the operator actually has. A negative
            // rhsPrecedence (the default of -1) keeps the values from the line above. For example,
            // Grouping is 18 with rhsPrecedence 0, so RHSPrecedence becomes 0 and the inner
            // expression may contain any operator down to Comma, while SecondaryRHSPrecedence
            // stays 18.
            if (rhsPrecedence >= 0 && this.HasRHSOperand)
                this.RHSPrecedence = rhsPrecedence;
            // The same override applies to the secondary operand. For example, Conditional is 3
            // with rhsPrecedence 2, so both operands are set to 2, which lets an Assignment
            // (precedence 2) appear inside them.
            if (rhsPrecedence >= 0 && this.HasSecondaryRHSOperand)
                this.SecondaryRHSPrecedence = rhsPrecedence;

            // Add the new operator to the list of all operators.
            allOperators.Add(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of operator.
        /// </summary>
        public OperatorType Type { get; private set; }

        /// <summary>
        /// Gets the token that corresponds to this operator.
        /// </summary>
        public Token Token { get; private set; }

        /// <summary>
        /// Gets the token that ends or separates the operands, or <c>null</c> if there is none.
        /// </summary>
        public Token SecondaryToken { get; private set; }

        /// <summary>
        /// Gets the precedence of the operator.
        /// </summary>
        public int Precedence { get; private set; }

        /// <summary>
        /// Gets the precedence used for the right-hand operand.
        /// </summary>
        public int RHSPrecedence { get; private set; }

        /// <summary>
        /// Gets the precedence used for the secondary right-hand operand.
        /// </summary>
        public int SecondaryRHSPrecedence { get; private set; }

        /// <summary>
        /// Gets the associativity of the operator.
        /// </summary>
        public Associativity Associativity { get; private set; }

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
        public bool RHSOperandIsOptional { get; private set; }

        /// <summary>
        /// Gets the number of operands the operator takes.
        /// </summary>
        public int OperandCount
        {
            // Each present operand adds one. For example, Comma gives 1 + 1 + 0 = 2, PostIncrement
            // 1, and FunctionCall 2, even though its arguments may be absent.
            get { return (this.HasLHSOperand ? 1 : 0) + (this.HasRHSOperand ? 1 : 0) + (this.HasSecondaryRHSOperand ? 1 : 0); }
        }

        /// <summary>
        /// Gets all the operators.
        /// </summary>
        public static IEnumerable<Operator> AllOperators
        {
            // The list is filled by the constructor in declaration order of the static fields.
            // That works only because allOperators is declared and initialized before them. If it
            // were moved below any operator field, it would still be null when that field's
            // constructor ran. Callers get the live list rather than a copy.
            get { return allOperators; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the given number of operands is valid for this operator.
        /// </summary>
        /// <param name="operandCount"> The number of operands. </param>
        /// <returns> <c>true</c> if the number of operands is valid; <c>false</c> otherwise. </returns>
        public bool IsValidNumberOfOperands(int operandCount)
        {
            // An optional right-hand operand allows two counts rather than one, so OperandCount
            // alone is not enough here.
            if (this.RHSOperandIsOptional)
            {
                // This is the count with the right-hand operand left out. For FunctionCall it is 1
                // (the callee only).
                int withoutRHS = (this.HasLHSOperand ? 1 : 0) + (this.HasSecondaryRHSOperand ? 1 : 0);
                // For FunctionCall this accepts 1 (call with no arguments) or 2. Any other count,
                // including 0, is rejected.
                return operandCount == withoutRHS || operandCount == withoutRHS + 1;
            }
            // Without an optional operand, exactly the declared number of operands is valid. For
            // example, Conditional accepts only 3.
            return operandCount == this.OperandCount;
        }

        #endregion
    }
}
