/*
 * Disposable progress dialog with settable Title, PercentComplete and IsDeterministic, a read-only
 * IsShowing, and a SetCancel whose cancelText defaults to Cancel.
 */
using System;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }

        int PercentComplete { get; set; }

        bool IsDeterministic { get; set; }

        bool IsShowing { get; }

        void SetCancel(Action onCancel, string cancelText = "Cancel");

        void Show();

        void Hide();
    }
}
