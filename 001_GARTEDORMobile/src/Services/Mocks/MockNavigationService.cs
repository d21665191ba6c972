/*
 * Simulates navigation without Xamarin.Forms pages by recording page types on an in-memory stack.
 * NavigateAsync with a type and the five-parameter PushModalAsync push onto that list. GoBackAsync
 * and PopToRootAsync trim it but always keep the first entry, and CanGoBack and CurrentPage read
 * from it. The supported calls finish synchronously with a completed task, while the other
 * navigation, modal, tab and popup members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;
namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockNavigationService : INavigationService
    {
        /// <summary>
        /// The navigation stack: index 0 is the root and the last element is the current page.
        /// Regular and modal pushes share this one list.
        /// </summary>
        private List<Type> pageList = new List<Type>();

        public MockNavigationService()
        {
        }

        public bool CanGoBack
        {
            get
            {
                // Requires at least two entries, so going back never removes the root. A null list
                // would give a null count, and the comparison would then be false.
                return pageList?.Count > 1;
            }
        }

        public Type CurrentPage
        {
            get
            {
                // Returns the last pushed type. On an empty list the index is -1, and the list
                // indexer throws ArgumentOutOfRangeException.
                return pageList?[pageList.Count - 1];
            }
        }

        public event EventHandler Navigated;
        public event EventHandler NavigatedBack;

        public Task GoBackAsync(bool isAnimated = false)
        {
            // The CanGoBack guard makes this a no-op when there are zero or one entries, instead
            // of an error.
            if (CanGoBack)
            {
                pageList.RemoveAt(pageList.Count - 1);
            }

            return Task.CompletedTask;
        }

        public Task NavigateAsync(Type pageKey, object viewModel = null, object args = null, bool isAnimated = false)
        {
            // Duplicates are allowed: pushing the same type twice adds two entries, and two
            // GoBackAsync calls are needed to remove them.
            pageList.Add(pageKey);
            return Task.CompletedTask;
        }

        public Task NavigateAsync(object viewModel, object args = null, bool isAnimated = false)
        {
            throw new NotSupportedException();
        }

        public Task NavigateToAndKillCurrentAsync(Type viewModelType, bool isAnimated = true, object args = null)
        {
            throw new NotSupportedException();
        }

        public Task PopModalAsync(bool isAnimated = false)
        {
            throw new NotSupportedException();
        }

        public Task PopToRootAsync(bool isAnimated = false)
        {
            // The count is captured before the loop because each RemoveAt shrinks the list. With 4
            // entries the loop runs 3 times and leaves only the root; with 0 or 1 entries it does
            // not run.
            int pageListSize = pageList.Count;
            for (int ii = 0; ii < pageListSize - 1; ii++)
            {
                pageList.RemoveAt(pageList.Count - 1);
            }

            return Task.CompletedTask;
        }

        public Task PushModalAsync(Type pageKey, object viewModel = null, object args = null, bool isAnimated = false)
        {
            throw new NotSupportedException();
        }

        public Task PushModalAsync(object viewModel, object args = null, bool isAnimated = false)
        {
            throw new NotSupportedException();
        }

        public Task SetMainPage(Type viewModelType, bool isTabbed = false)
        {
            throw new NotSupportedException();
        }

        public Task PushModalAsync(Type viewModelType, object viewModel = null, object args = null, bool isAnimated = false, bool allowMultipleInstances = false)
        {
            // Modal pushes go onto the same stack, so GoBackAsync and PopToRootAsync remove them
            // too. allowMultipleInstances has no effect here.
            pageList.Add(viewModelType);
            return Task.CompletedTask;
        }

        public Task PushModalAsync(object viewModel, object args = null, bool isAnimated = false, bool allowMultipleInstances = false)
        {
            throw new NotSupportedException();
        }

        public Task PopModalToRootAsync()
        {
            throw new NotSupportedException();
        }

        public Task SwitchTabTo(string viewModelTitle, Action fallBackAction = null)
        {
            throw new NotSupportedException();
        }

        public Task ShowPopupAsync(PopupViewModel popupVM, bool isAnimated = false, object args = null)
        {
            throw new NotSupportedException();
        }

        public Task ClosePopupAsync(PopupViewModel popupVM, bool isAnimated = false)
        {
            throw new NotSupportedException();
        }
    }
}
