/*
 * Immutable record of one stack frame: class, method, file name and line number, all set once by
 * the constructor and exposed through get-only properties.
 */
namespace GARTEDOR.Mobile.Models
{
    public class StackFrameModel
    {
        public string ClassName { get; }

        public string MethodName { get; }

        public string FileName { get; }

        public int LineNumber { get; }

        public StackFrameModel(string className, string methodName, string fileName, int lineNumber)
        {
            ClassName = className;
            MethodName = methodName;
            FileName = fileName;
            LineNumber = lineNumber;
        }
    }
}
