/*
 * Defines the signature for native methods: engine, this value and arguments in, object out.
 */
namespace Jurassic.Library
{
    using Jurassic;
    using Jurassic.Library;

    /// <summary>
    /// Because of params, callers may pass arguments one by one or as an array.
    /// </summary>
    internal delegate object NativeMethodDelegate(ScriptEngine engine, object thisObject, params object[] arguments);
}
