/*
 * Navigation addressed by view model: pages, modals and popups are reached by view model Type or
 * instance, and the interface exposes Navigated and NavigatedBack events, a CanGoBack flag and the
 * CurrentPage type.
 */
using System;
using System.Threading.Tasks;
using GARTEDOR.Mobile.ViewModels;

namespace GARTEDOR.Mobile.Services
{
    public interface INavigationService
    {
        event EventHandler Navigated;

        event EventHandler NavigatedBack;

        bool CanGoBack { get; }

        /// <summary>
        /// Both NavigateAsync overloads default isAnimated to false; this one also accepts an
        /// optional prebuilt viewModel alongside the Type.
        /// </summary>
        Task NavigateAsync(Type viewModelType, object viewModel = null, object args = null, bool isAnimated = false);

        Task NavigateAsync(object viewModel, object args = null, bool isAnimated = false);

        /// <summary>
        /// Unlike the other calls, isAnimated defaults to true here and comes before args in the
        /// parameter list.
        /// </summary>
        Task NavigateToAndKillCurrentAsync(Type viewModelType, bool isAnimated = true, object args = null);

        Task GoBackAsync(bool isAnimated = false);

        /// <summary>
        /// allowMultipleInstances defaults to false, and the instance overload below takes the same
        /// flag.
        /// </summary>
        Task PushModalAsync(Type viewModelType, object viewModel = null, object args = null, bool isAnimated = false, bool allowMultipleInstances = false);

        Task PushModalAsync(object viewModel, object args = null, bool isAnimated = false, bool allowMultipleInstances = false);

        Task ShowPopupAsync(PopupViewModel popupVM, bool isAnimated = false, object args = null);

        Task ClosePopupAsync(PopupViewModel popupVM, bool isAnimated = false);

        Task PopModalAsync(bool isAnimated = false);

        Task PopModalToRootAsync();

        Task SetMainPage(Type viewModelType, bool isTabbed = false);

        Task PopToRootAsync(bool isAnimated = false);

        Type CurrentPage { get; }

        Task SwitchTabTo(string viewModelTitle, Action fallBackAction = null);
    }
}
