/*
 * Maps a DockStyle value and a string parameter, "Docked" or "Normal", to an integer index from 0
 * to 2, giving the docked and normal elements separate indexes for each side.
 */
using System;
using System.Globalization;
using AlriRa.Windows.Sketchpad;

#nullable enable
namespace AlriRa.Windows.Data
{
    internal sealed class DockStyleToGridColumnConverterExtension : ValueConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DockStyle dockStyle && parameter is string parameterString)
            {
                switch (dockStyle)
                {
                    // None yields 0 whatever the parameter says.
                    case DockStyle.None:
                        return 0;
                    // For Left the docked element takes 0 and the normal one 1; Right mirrors
                    // this, giving the docked element 2 and the normal one 0.
                    case DockStyle.Left when parameterString == "Docked":
                        return 0;
                    case DockStyle.Left when parameterString == "Normal":
                        return 1;
                    case DockStyle.Right when parameterString == "Docked":
                        return 2;
                    case DockStyle.Right when parameterString == "Normal":
                        return 0;
                }
            }
            // Reached for other DockStyle members, parameters other than "Docked" or "Normal", or
            // a non-DockStyle value or non-string parameter.
            throw new InvalidOperationException();
        }
    }
}
