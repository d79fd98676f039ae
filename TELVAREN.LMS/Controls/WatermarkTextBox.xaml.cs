/*
 * Wraps a TextBox that shows grey placeholder text while empty and strips that placeholder out of
 * whatever the user types. While the watermark is showing, the caret is held at the start, so
 * typed characters land before it. TextChanged then removes the watermark and switches to black
 * text. Emptying the box puts the watermark back in grey. SelectionChanged remembers the last
 * selected text so that typing over part of the watermark can remove what is left of it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace TELVAREN.LMS.Controls
{
    /// <summary>
    /// Interaction logic for WatermarkTextBox.xaml
    /// </summary>
    public partial class WatermarkTextBox : UserControl, IDisposable
    {
        #region Properties

        public string Text 
        {
            get
            {
                // Text equal to the watermark reads back as empty, even if the user typed exactly
                // the watermark.
                if(_Text != Watermark)  { return _Text; }
                return "";
            }
            set 
            { 
                SearchBox.Text = value; 
                _Text = value; 
            } 
        }
        private string _Text;

        public bool IsBoxFocused
        {
            get
            { return SearchBox.IsFocused; }
        }

        public double FontSize
        {
            get
            { return SearchBox.FontSize; }
            set
            { SearchBox.FontSize = value; }
        }

        public string Watermark 
        { 
            get
            {
                if (_Watermark == null) { _Watermark = ""; }
                return _Watermark;
            }
            set 
            {
                _Watermark = value;
                SearchBox.Foreground = new SolidColorBrush(Color.FromArgb(255, 150, 150, 150));
                // Going through Text writes the watermark into the inner box, so the watermark
                // appears at once.
                Text = value; 
            } 
        }
        
        private string _Watermark;
        private Brush BrushBuffer;
        private string LastSelected;       

        #endregion 

        public WatermarkTextBox()
        {
            InitializeComponent();
            // The original selection brush is saved and then removed, so selecting the watermark
            // shows no highlight; TextChanged restores it once real text exists.
            BrushBuffer = SearchBox.SelectionBrush;
            SearchBox.SelectionBrush = null;
            SearchBox.TextChanged += new TextChangedEventHandler(SearchBox_TextChanged);
            SearchBox.SelectionChanged += new RoutedEventHandler(SearchBox_SelectionChanged);
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SearchBox.Text.Length > 0 && SearchBox.Text != Watermark)
            {
                SearchBox.SelectionBrush = BrushBuffer;
                // With watermark "Search", typing "a" at the forced caret position gives
                // "aSearch", which becomes "a".
                var str = Watermark.Length > 0 ? SearchBox.Text.Replace(Watermark, "") : SearchBox.Text;
                // If part of the watermark was selected and typed over, the unselected rest is
                // removed. Selecting "S" and typing "x" gives "xearch"; the remainder "earch" is
                // stripped, leaving "x".
                if (Watermark.Length > 0 && LastSelected != null && 
                    LastSelected != _Watermark && LastSelected.Length > 0)
                {
                    str = str.Replace(Watermark.Replace(LastSelected, ""), "");
                }
                // The Text setter writes back into SearchBox, which raises TextChanged again
                // whenever str differs from the box's current content.
                Text = str;
                SearchBox.SelectionStart = str.Length;
                SearchBox.Foreground = Brushes.Black;
            }
            else if (SearchBox.Text.Length == 0)
            {
                SearchBox.SelectionBrush = null;
                Text = Watermark;
                SearchBox.Foreground = new SolidColorBrush(Color.FromArgb(255, 150, 150, 150));
            }
        }

        private void SearchBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // While the watermark is displayed, any caret move is reset to position 0.
            if (SearchBox.SelectionStart != 0 && SearchBox.Text == Watermark)
            { SearchBox.SelectionStart = 0; }
            LastSelected = SearchBox.SelectedText;
        }

        public void TakeFocus()
        {
            SearchBox.Focus();
        }

        public void Dispose()
        {
            // New delegate instances still unsubscribe, because delegates compare equal by target
            // and method.
            SearchBox.TextChanged -= new TextChangedEventHandler(SearchBox_TextChanged);
            SearchBox.SelectionChanged -= new RoutedEventHandler(SearchBox_SelectionChanged);
        }
    }
}
