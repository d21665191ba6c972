/*
 * Converts a string to a float and a float back to a string.
 */
namespace GARTEDOR.Mobile.Services
{
    public interface IParserService
    {
        float ParseToFloat(string value);

        string ParseToString(float value);
    }
}
