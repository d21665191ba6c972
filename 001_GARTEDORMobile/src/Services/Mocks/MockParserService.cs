/*
 * Implements IParserService with both the string-to-float and float-to-string conversions throwing
 * NotSupportedException, so no number parsing or formatting happens.
 */
using System;
namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockParserService : IParserService
    {
        public MockParserService()
        {
        }

        public float ParseToFloat(string value)
        {
            throw new NotSupportedException();
        }

        public string ParseToString(float value)
        {
            throw new NotSupportedException();
        }
    }
}
