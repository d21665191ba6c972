/*
 * Wraps a .NET exception in a Java exception so Firebase Crashlytics can record it with the
 * managed stack trace. Create builds a message from the type and text, for example
 * "System.InvalidOperationException: Bad state". It converts each frame from
 * StackTraceParser.Parse into a Java StackTraceElement, and the constructor installs these with
 * SetStackTrace.
 */
using System;
using System.Linq;
using Firebase.Crashlytics;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
    // see https://forums.xamarin.com/discussion/155015/java-exception-not-maped-to-c-sharp-exception
    class CrashlyticsException : Java.Lang.Exception
    {
        public CrashlyticsException(string message, Java.Lang.StackTraceElement[] stackTrace)
            : base(message)
        { SetStackTrace(stackTrace); }

        public static CrashlyticsException Create(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            string message = $"{exception.GetType()}: {exception.Message}";
            Java.Lang.StackTraceElement[] stackTrace = GARTEDOR.Mobile.Core.StackTraceParser.Parse(exception).Select(frame => new Java.Lang.StackTraceElement(frame.ClassName, frame.MethodName, frame.FileName, frame.LineNumber)).ToArray();

            return new CrashlyticsException(message, stackTrace);
        }
    }
}
