using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// Represents a radio button that can be confirmed to the select state.
    /// </summary>
    public sealed class ConfirmedRadioButton : RadioButton
    {
        /// <summary>
        /// Identifies the <see cref="IsConfirmed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsConfirmedProperty =
            DependencyProperty.Register(nameof(IsConfirmed), typeof(bool), typeof(ConfirmedRadioButton),
                new PropertyMetadata(BooleanBoxes.FalseBox, OnIsConfirmedChanged));

        /// <summary>
        /// Gets or sets whether to sets the <see cref="ConfirmedRadioButton"/> is selected.
        /// </summary>
        public bool IsConfirmed
        {
            get => (bool)GetValue(IsConfirmedProperty);
            set => SetValue(IsConfirmedProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmedRadioButton" /> class.
        /// </summary>
        public ConfirmedRadioButton()
        {
        }

        /// <inheritdoc/>
        protected override void OnClick()
        {
            // The first click only checks the button. Each later click on the checked button flips
            // confirmation.
            if (IsChecked == true)
                SetCurrentValue(IsConfirmedProperty, !IsConfirmed);

            base.OnClick();
        }

        /// <inheritdoc/>
        protected override void OnUnchecked(RoutedEventArgs e)
        {
            // Losing the check, for example when another button in the group is chosen, always
            // drops confirmation.
            SetCurrentValue(IsConfirmedProperty, BooleanBoxes.FalseBox);
            base.OnUnchecked(e);
        }

        private static void OnIsConfirmedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // OldValue is the inverse of the new bool. Confirming turns hit testing off, and
            // unconfirming turns it back on.
            d.SetCurrentValue(IsHitTestVisibleProperty, e.OldValue);
        }
    }
}
