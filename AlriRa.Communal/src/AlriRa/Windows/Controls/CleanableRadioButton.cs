using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// Represents a radio button that can be unselected.
    /// </summary>
    public sealed class CleanableRadioButton : RadioButton
    {
        private bool isIgnored;

        /// <summary>
        /// Initializes a new instance of the <see cref="CleanableRadioButton" /> class.
        /// </summary>
        public CleanableRadioButton()
        {
        }

        /// <inheritdoc/>
        protected override void OnClick()
        {
            // A click on an already checked button clears it. isIgnored makes the toggle that
            // base.OnClick raises skip once; otherwise the base toggle would check the button
            // again.
            if (IsChecked == true)
            {
                isIgnored = true;
                SetCurrentValue(IsCheckedProperty, BooleanBoxes.FalseBox);
            }

            base.OnClick();
        }

        /// <inheritdoc/>
        protected override void OnToggle()
        {
            if (isIgnored)
            {
                // The flag is reset here, so only the toggle from that one click is skipped.
                isIgnored = !isIgnored;
                return;
            }

            base.OnToggle();
        }
    }
}
