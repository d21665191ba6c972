/*
 * Implements IProgressDialog with every property accessor and method throwing
 * NotSupportedException, so no progress state is stored or shown.
 */
using System;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockProgressDialog : IProgressDialog
    {
        public MockProgressDialog()
        {
        }

        /// <summary>
        /// The setters throw as well, so even assigning Title, PercentComplete or IsDeterministic
        /// fails; there is no backing field.
        /// </summary>
        public string Title
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public int PercentComplete
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public bool IsDeterministic
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public bool IsShowing => throw new NotSupportedException();

        /// <summary>
        /// Dispose also throws, so a using block around this object raises NotSupportedException
        /// when it ends, and that exception replaces any exception thrown inside the block.
        /// </summary>
        public void Dispose()
        {
            throw new NotSupportedException();
        }

        public void Hide()
        {
            throw new NotSupportedException();
        }

        public void SetCancel(Action onCancel, string cancelText = "Cancel")
        {
            throw new NotSupportedException();
        }

        public void Show()
        {
            throw new NotSupportedException();
        }
    }
}
