/*
 * An expression-tree node whose result kind is always Default; emitting it hands code generation
 * to CodeEmitter.EmitDefault.
 */
namespace Jurassic.Compiler
{
    internal sealed class DefaultValueNode : NodeBase
    {
        public DefaultValueNode() { }

        public override ValueKind ResultKind
        {
            get { return ValueKind.Default; }
        }

        /// <summary>
        /// Not an override; it returns the same Default kind as ResultKind.
        /// </summary>
        public ValueKind CurrentKind
        {
            get { return ValueKind.Default; }
        }

        public override void Emit(CodeGenerator generator, EmitOptions options)
        {
            CodeEmitter.EmitDefault(generator);
        }

        public override string ToString()
        {
            return StringTable.Get(40051);
        }
    }
}
