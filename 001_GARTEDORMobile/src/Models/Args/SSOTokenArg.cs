/*
 * Holds an SSO token and an SSO error message in public fields.
 */
namespace GARTEDOR.Mobile.Models.Args
{
    public class SSOTokenArg
    {
        public string SSOToken;
        public string SSOErrorMessage;
    }
}
