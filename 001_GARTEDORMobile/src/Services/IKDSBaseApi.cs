/*
 * Refit client for activation and sign-in; every call declares the GARTEDOR-Origin and no-cache
 * headers through the interface attribute.
 */
using GARTEDOR.Mobile.Models;
using Refit;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    [Headers("GARTEDOR-Origin: mobile", "Cache-Control: no-cache")]
    public interface IKDSBaseApi: IKDSApi
    {
        [Post("/TokenAccessActivation")]
        Task<TokenModel> TokenAccessActivation([Body] ActivationModel activationModel);

        /// <summary>
        /// Posts the TokenModel type that TokenAccessActivation returns.
        /// </summary>
        [Post("/SignIn/Token?$expand=User")]
        Task<UserSettingsModel> SignIn([Body] TokenModel tokenModel);
    }
}
