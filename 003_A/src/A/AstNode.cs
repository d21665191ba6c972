/*
 * Base for syntax tree nodes that emit code via GenerateCode and expose their children, so a
 * subtree can be searched for a node type.
 */
namespace A
{
    using System.Collections.Generic;

    internal abstract class AstNode
    {
        public abstract void GenerateCode(XZL generator, DZL optimizationInfo);

        /// <summary>
        /// One empty array shared by every leaf node.
        /// </summary>
        private static AstNode[] NoChildren = new AstNode[0];

        public virtual IEnumerable<AstNode> ChildNodes => NoChildren;

        /// <summary>
        /// Depth-first search: true if this node or any descendant is a T, stopping at the first
        /// match.
        /// </summary>
        public bool ContainsNodeOfType<T>() where T : AstNode
        {
            if (this is T)
            {
                return true;
            }

            foreach (AstNode child in ChildNodes)
            {
                if (child.ContainsNodeOfType<T>())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
