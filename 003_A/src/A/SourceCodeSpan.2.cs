using System;

namespace A
{
    /// <summary>
    /// Setters are private, so a span's position cannot change after construction.
    /// </summary>
    class SourceCodeSpan
    {
        private int startLine;
        private int startColumn;
        private int endLine;
        private int endColumn;

        /// <summary>
        /// Lines and columns count from one. For example, (3, 5, 3, 9) is accepted, while (0, 1, 1,
        /// 1) and (3, 5, 2, 9) throw.
        /// </summary>
        public SourceCodeSpan(int startLine, int startColumn, int endLine, int endColumn)
        {
            if (startLine < 1)
            {
                throw new ArgumentOutOfRangeException(AAZ.NN(34266));
            }
            if (startColumn < 1)
            {
                throw new ArgumentOutOfRangeException(AAZ.NN(34285));
            }
            if (endLine < startLine)
            {
                throw new ArgumentOutOfRangeException(AAZ.NN(34308));
            }
            // Columns are compared whatever the lines are, so the end column must be at least the
            // start column even when the span covers several lines.
            if (endColumn < startColumn)
            {
                throw new ArgumentOutOfRangeException(AAZ.NN(34323));
            }
            this.StartLine = startLine;
            this.StartColumn = startColumn;
            this.EndLine = endLine;
            this.EndColumn = endColumn;
        }

        /// <summary>
        /// None of the range checks above run here.
        /// </summary>
        public SourceCodeSpan(LWZ start, LWZ end)
        {
            this.StartLine = start.DN;
            this.StartColumn = start.QN;
            this.EndLine = end.DN;
            this.EndColumn = end.QN;
        }

        public int StartLine
        {
            get
            {
                return startLine;
            }
            private set
            {
                startLine = value;
            }
        }

        public int StartColumn
        {
            get
            {
                return startColumn;
            }
            private set
            {
                startColumn = value;
            }
        }

        public int EndLine
        {
            get
            {
                return endLine;
            }
            private set
            {
                endLine = value;
            }
        }

        public int EndColumn
        {
            get
            {
                return endColumn;
            }
            private set
            {
                endColumn = value;
            }
        }
    }
}
