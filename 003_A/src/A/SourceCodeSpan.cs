using System;
namespace A
{
    /// <summary>
    /// Setters are private, so a span's position cannot change after construction.
    /// </summary>
    class SourceCodeSpan
    {
        /// <summary>
        /// Lines and columns count from one. For example, (3, 5, 3, 9) and (3, 5, 4, 2) are accepted,
        /// while (0, 1, 1, 1), (3, 5, 2, 9) and (3, 5, 3, 2) throw.
        /// </summary>
        public SourceCodeSpan(int startLine, int startColumn, int endLine, int endColumn)
        {
            // Lines and columns are one-based, so a zero or negative start throws.
            if (startLine < 1)
                throw new ArgumentOutOfRangeException(LJM.EE(34266));
            if (startColumn < 1)
                throw new ArgumentOutOfRangeException(LJM.EE(34285));
            // Start and end may be on the same line; an end line before the start throws.
            if (endLine < startLine)
                throw new ArgumentOutOfRangeException(LJM.EE(34308));
            // Columns are compared only on one line; on a later line the end may lie left of the start.
            if (endLine == startLine && endColumn < startColumn)
                throw new ArgumentOutOfRangeException(LJM.EE(34323));
            StartLine = startLine;
            StartColumn = startColumn;
            EndLine = endLine;
            EndColumn = endColumn;
        }
        /// <summary>
        /// Copies both positions as given, without the range checks of the other constructor.
        /// </summary>
        public SourceCodeSpan(TTL start, TTL end)
        {
            StartLine = start.RE;
            StartColumn = start.FE;
            EndLine = end.RE;
            EndColumn = end.FE;
        }
        public int StartLine { get; private set; }
        public int StartColumn { get; private set; }
        public int EndLine { get; private set; }
        public int EndColumn { get; private set; }
    }
}
