/*
 * Implements ILogger with Debug and both Error overloads throwing NotSupportedException, so any
 * log call through this implementation raises an exception instead of being silently dropped.
 */
using System;
namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockLogger : ILogger
    {
        public MockLogger()
        {
        }

        public void Debug(string tag, string message, params object[] args)
        {
            throw new NotSupportedException();
        }

        public void Error(string tag, Exception ex)
        {
            throw new NotSupportedException();
        }

        public void Error(string tag, string message, params object[] args)
        {
            throw new NotSupportedException();
        }
    }
}
