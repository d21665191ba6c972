/*
 * Lets shared code replace this device's Firebase Cloud Messaging token. It also defines a Play
 * services completion listener that stores a token result and announces it to subscribers.
 */
using Android.Gms.Extensions;
using Firebase.Messaging;
using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(GARTEDOR.Mobile.Services.FirebaseService))]

namespace GARTEDOR.Mobile.Services
{
    public class FirebaseService : IFirebaseService
    {
        public async Task<string> ResetToken()
        {
            // Deleting the token first makes GetToken issue a new token rather than return the
            // cached one.
            await FirebaseMessaging.Instance.DeleteToken();
            var result = await FirebaseMessaging.Instance.GetToken();

            Console.WriteLine(" **** Firebase **** Android registration token received");
            return result.ToString();
        }
    }

    class FirebaseGetTokenTaskListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
    {
        string token;

        public event EventHandler<string> OnTokenChanged;
        public string Token => token;

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // The task result is cast straight to string, and that value is both stored and passed
            // to subscribers.
            token = (string)task.Result;
            OnTokenChanged?.Invoke(this, token);
        }
    }
}
