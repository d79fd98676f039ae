/*
 * Shared screen sizes and unit constants for the board.
 */
using System;
using System.Windows;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Screen metrics of the board, set by the main window
    /// </summary>
    public static class StaticHelper
    {
        /// <summary>
        /// WPF units per centimetre: 96 per inch over 2.54, about 37.8.
        /// </summary>
        public const double PointsPerCm = 96 / 2.54;

        public const double Radian360 = 2 * Math.PI;

        /// <summary>
        /// Public fields read once at type initialisation from the primary screen; they keep those
        /// values until something assigns them.
        /// </summary>
        public static int ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;

        public static int ScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

        public static int ResizedWidth = (int)SystemParameters.PrimaryScreenWidth;

        public static int ResizedHeight = (int)SystemParameters.PrimaryScreenHeight;

        /// <summary>
        /// Width over height; e.g. 1920 by 1080 gives about 1.78.
        /// </summary>
        public static double WRatio = SystemParameters.PrimaryScreenWidth / SystemParameters.PrimaryScreenHeight;
    }
}
