using System;
using AlriRa.Windows.Input;

namespace AlriRa.Windows
{
    /// <summary>
    /// The buttons a dialog offers.
    /// </summary>
    public enum DialogType
    {
        OK,
        Yes,
        OKCancel,
    }

    public enum DialogStatus
    {
        Normal,
        Faulted,
    }

    /// <summary>
    /// A modal dialog with an OK (or Yes) command and a Cancel command, whose captions the derived
    /// dialog may change. OK runs <see cref="OnOK"/> while <see cref="CanOK"/> allows it; Cancel
    /// runs <see cref="OnCancel"/>, and is offered for an OK-only dialog only when it is cancelable.
    /// </summary>
    public abstract class DialogBase : ChromeWindow
    {
        private DialogStatus status;
        private bool isBusying;

        public RelayUICommand OK { get; }

        public RelayUICommand Cancel { get; }

        public DialogType DialogType { get; }

        /// <summary>
        /// Whether the Cancel button is offered.
        /// </summary>
        public bool IsCancelable { get; }

        public DialogStatus Status
        {
            get => status;
            protected set
            {
                if (status == value)
                {
                    return;
                }
                status = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True while a <see cref="LoadIndicator"/> scope is open; OK is disabled meanwhile.
        /// </summary>
        public bool IsBusying
        {
            get => isBusying;
            private set
            {
                if (isBusying == value)
                {
                    return;
                }
                isBusying = value;
                OnPropertyChanged();
            }
        }

        protected DialogBase(DialogType dialogType, bool cancelable)
        {
            DialogType = dialogType;
            IsCancelable = cancelable || dialogType == DialogType.OKCancel;
            OK = new RelayUICommand(dialogType == DialogType.Yes ? "是" : "确定", OnOK, CanOK);
            Cancel = new RelayUICommand(dialogType == DialogType.Yes ? "否" : "取消", OnCancel, () => IsCancelable);
        }

        protected virtual void OnOK()
        {
            DialogResult = true;
        }

        protected virtual bool CanOK() => !IsBusying;

        protected virtual void OnCancel()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Marks the dialog busy until the returned scope is disposed.
        /// </summary>
        protected IDisposable LoadIndicator()
        {
            IsBusying = true;
            return new Indicator(this);
        }

        private sealed class Indicator : IDisposable
        {
            private readonly DialogBase owner;

            public Indicator(DialogBase owner) => this.owner = owner;

            public void Dispose() => owner.IsBusying = false;
        }
    }
}
