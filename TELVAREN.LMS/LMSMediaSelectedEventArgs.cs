/*
 * Event data carrying the selected element; the constructor stores it, and the property can be
 * reassigned later.
 */
using System;
using System.Windows;

namespace TELVAREN.LMS
{
    public class LMSMediaSelectedEventArgs : EventArgs
    {
        #region Properties (1)

        // Public Properties (1) 

        public FrameworkElement Selected { get; set; }

        #endregion Properties

        #region Constructors (1)

        public LMSMediaSelectedEventArgs(FrameworkElement selected)
        {
            Selected = selected;
        }

        #endregion Constructors
    }
}
