namespace Jurassic.Compiler
{
    // Represents a comma separated list of expressions.
    // <<Expression>>, <<Expression>>
    internal class ListExpression : OperatorExpression
    {
        // Constructor.
        public ListExpression(Operator @operator) : base(@operator)
        {
        }

        // Gets the expressions in the list, in order.
        public global::System.Collections.Generic.IList<Expression> Items
        {
            get
            {
                global::System.Collections.Generic.List<Expression> items =
                    new global::System.Collections.Generic.List<Expression>();

                Expression current;

                // Store the results in a list, in reverse order.
                for (current = this; current is ListExpression; current = ((ListExpression)current).GetOperand(0))
                    items.Add(((ListExpression)current).GetOperand(1));
                items.Add(current);

                // Reverse the order of the list.
                items.Reverse();

                return items;
            }
        }



        // Evaluates the node and returns the result.
        public override object Evaluate()
        {
            if (GetOperand(0).Evaluate() == null)
                return null;
            object result = GetOperand(1).Evaluate();
            if (result == null)
                return null;
            return result;
        }
        
        // Gets the type of the evaluated expression.
        public override PrimitiveType ResultType
        {
            get
            {
                // Because lists nest leftwards, operand 1 is the last item, whose value the list
                // yields.
                return GetRawOperand(1).ResultType;
            }
        }



        // Generates CIL for the expression. Leaves the result of the expression on
        // the evaluation stack.
        public override void GenerateCode(ILGenerator generator, OptimizationInfo optimizationInfo)
        {
            global::System.Collections.Generic.IList<Expression> items = this.Items;

            // Every item but the last is popped to keep the stack balanced, so exactly one value
            // remains.
            for (int i = 0; i < items.Count - 1; i++)
            {
                // Evaluate and discard the result.
                items[i].GenerateCode(generator, optimizationInfo);
                generator.Pop();
            }

            // Evaluate the last expression and leave its result on the stack.
            items[items.Count - 1].GenerateCode(generator, optimizationInfo);
        }



        // Returns a string that describes the node.
        public override string ToString()
        {
            // Nesting shows in the text, e.g. "((a, b), c)".
            return "(" + this.GetRawOperand(0) + ", " + this.GetRawOperand(1) + ")";
        }
    }
}
