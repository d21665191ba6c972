/*
 * Base logger that formats messages and passes them to the platform's NativeDebug and NativeError
 * overrides.
 */
using System;
using System.Linq;
using Xamarin.Forms.Internals;

namespace GARTEDOR.Mobile.Services {

[Preserve]
public abstract class AbstractLogger : ILogger
{
    protected abstract void NativeDebug(String tag, String message);

    protected abstract void NativeError(String tag, String message);

    public void Debug(String tag, String message, params Object[] args)
    {
        // Formats only when arguments are given, so a message containing braces passes through
        // unchanged when there are no args.
        if (args != null && args.Any())
            message = String.Format(message, args);

        NativeDebug(tag, message);
    }

    public void Error(String tag, Exception ex)
    {
        // Concatenation uses the exception's ToString, which includes its stack trace.
        NativeError(tag, "EXCEPTION - " + ex);
    }


    public void Error(String tag, String message, params Object[] args)
    {
        if (args != null && args.Any())
            message = String.Format(message, args);
        NativeError(tag, message);
    }
}
}
