using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Core
{
    public static class StackTraceParser
    {
        // "   at Namespace.Type.Method(Args) in /path/File.cs:line 42"; the file part is there only with debug symbols.
        static readonly Regex Frame = new Regex(@"^\s*at (?<type>.+)\.(?<method>[^.(]+)\(.*?\)(?: in (?<file>.+):line (?<line>\d+))?\s*$", RegexOptions.Multiline);

        /// <summary>
        /// The frames of the exception's stack trace, innermost call first; a frame without a file
        /// has an empty file name and line 0.
        /// </summary>
        public static IEnumerable<StackFrameModel> Parse(Exception exception) =>
            Frame.Matches(exception.StackTrace ?? string.Empty).Cast<Match>().Select(m => new StackFrameModel(
                m.Groups["type"].Value,
                m.Groups["method"].Value,
                m.Groups["file"].Value,
                m.Groups["line"].Success ? int.Parse(m.Groups["line"].Value) : 0));
    }
}
