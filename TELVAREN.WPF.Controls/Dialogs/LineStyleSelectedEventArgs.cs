/*
 * Carries the chosen pen settings: thickness, stylus tip, highlighter and magic-pen flags, and a
 * colour that both constructors set to black.
 */
using System;
using System.Windows.Ink;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public class LineStyleSelectedEventArgs : EventArgs
    {
        public double Thickness { get; set; }
        public StylusTip TipStyle { get; set; }
        public bool IsHighlighter { get; set; }
        public double HighlighterThickness { get; set; }
        public System.Windows.Media.Color Color { get; set; }
        public bool IsMagicPen { get; set; }

        /// <summary>
        /// Only the thickness is given, so TipStyle and both flags keep their default values and
        /// HighlighterThickness stays 0.
        /// </summary>
        public LineStyleSelectedEventArgs(double thickness)
        {
            Thickness = thickness;
            Color = System.Windows.Media.Colors.Black;
        }

        /// <summary>
        /// HighlighterThickness is not set here and stays 0 unless it is assigned afterwards.
        /// </summary>
        public LineStyleSelectedEventArgs(double thickness, StylusTip tip, bool ishighlighter,bool ismagicpen=false)
        {
            Thickness = thickness;
            TipStyle = tip;
            IsHighlighter = ishighlighter;
            IsMagicPen = ismagicpen;
            Color = System.Windows.Media.Colors.Black;
        }
    }
}
