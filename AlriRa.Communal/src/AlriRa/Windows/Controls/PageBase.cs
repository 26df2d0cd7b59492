using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// Represents a page base that defines the status and load the indicator and masking layer.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Status: {Status}, ShowMasker:{ShowMasker}")]
    public abstract class PageBase : Page, INotifyPropertyChanged
    {
        private bool showMasker;
        private string message;
        private PageStatus status;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets whether to load the status of the page.
        /// </summary>
        public bool IsLoading => Status == PageStatus.Loading;

        /// <summary>
        /// Gets whether to display the page masking layer.
        /// </summary>
        public bool ShowMasker
        {
            get => showMasker;
            private set
            {
                if (showMasker == value) return;

                showMasker = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the message prompt corresponding to the page status.
        /// </summary>
        public string Message
        {
            get => message;
            protected set
            {
                if (string.Equals(message, value, StringComparison.Ordinal)) return;

                message = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the page status.
        /// </summary>
        public PageStatus Status
        {
            get => status;
            protected set
            {
                if (status == value) return;

                status = value;
                // IsLoading derives from Status, so it is announced before OnStatusChanged runs
                // and before Status itself.
                OnPropertyChanged(nameof(IsLoading));

                OnStatusChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageBase" /> class.
        /// </summary>
        public PageBase()
        {
        }

        /// <summary>
        /// Closes the parent window of this page.
        /// </summary>
        protected void Close() => Window.GetWindow(this)?.Close();

        /// <summary>
        /// Invokes this method to enable the masking layer and load indicator displayed by the page.
        /// </summary>
        protected IDisposable LoadIndicator(bool showMasker = true) => new LoadIndicatorBlock(this, showMasker);

        /// <summary>
        /// Occurs when the page status changes.
        /// </summary>
        protected virtual void OnStatusChanged()
        {
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = default)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Scope for one loading phase. Creating it enters Loading with the chosen masker state,
        /// and disposing it ends both. Blocks don't nest: the first one disposed ends Loading for
        /// all of them.
        /// </summary>
        private sealed class LoadIndicatorBlock : IDisposable
        {
            private readonly PageBase owner;

            public LoadIndicatorBlock(PageBase owner, bool showMasker)
            {
                this.owner = owner;
                this.owner.Status = PageStatus.Loading;
                this.owner.ShowMasker = showMasker;
            }

            void IDisposable.Dispose()
            {
                // A status the page sets while loading, such as an error, survives disposal. Only
                // a status still at Loading returns to Normal, and the masker is always cleared.
                if (owner.Status == PageStatus.Loading)
                    owner.Status = PageStatus.Normal;

                owner.ShowMasker = false;
            }
        }
    }
}
