/*
 * Turns toolbar buttons and combo boxes into formatting commands for a RichTextBox assigned
 * through EditBlock, and keeps those controls in step with the editor's selection. Assigning
 * EditBlock subscribes to its SelectionChanged; it then either seeds an empty document with one
 * styled paragraph or copies the selection's formatting into the toolbar through
 * HandleSelectionChange. Formatting handlers go through the public SetFormat, which widens an
 * empty selection to the whole document, and most of them hand keyboard focus back to the editor
 * afterwards. Close hides the on-screen keyboard, fades the control out, detaches it from a Panel
 * parent and raises Closed, while the Done buttons raise Done first and then close.
 */
using TELVAREN.Utils.Helpers;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.JSONParser;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for TextEditingToolbox.xaml
    /// </summary>
    public partial class TextEditingToolbox : UserControl, ICanIgnoreTransform
    {
        /// <summary>
        /// Runs on every selection change of the assigned editor, so the toolbar shows the
        /// formatting under the caret or selection.
        /// </summary>
        private void EditBlock_SelectionChanged(object sender, RoutedEventArgs e)
        {
            HandleSelectionChange();
        }
        /// <summary>
        /// Backing field for EditBlock; it stays null until a non-null editor is assigned, and many
        /// handlers test EditBlock for null before using it.
        /// </summary>
        private RichTextBox _EditBlock = null;
        /// <summary>
        /// Created black and 1.5 wide in the constructor, recoloured whenever a text colour is
        /// picked, and used for every underline the Underline button applies.
        /// </summary>
        private Pen UnderlinePen = null;

        /// <summary>
        /// Set to false in the constructor.
        /// </summary>
        public bool IsTransformAllowed { get; set; }
        public RichTextBox EditBlock
        {
            get => _EditBlock;
            set
            {
                // A null assignment is ignored, leaving any previous editor in place.
                if (value != null)
                {
                    _EditBlock = value;
                    _EditBlock.SelectionChanged += EditBlock_SelectionChanged;
                    // An empty document gets one paragraph holding one Run. Its size comes from
                    // the size box's current value converted to display pixels (16 after the
                    // constructor), its font from the application's Poppins resource, and its
                    // colour is a light grey. The setter returns early here, so the toolbar is not
                    // synced for a seeded document.
                    if (_EditBlock.Document.Blocks.Count == 0)
                    {
                        Inline FormattedText = new Run();
                        FormattedText.FontSize = DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(FontSizeBox.SelectedValue));
                        FormattedText.FontFamily = (FontFamily)(Application.Current.FindResource("Poppins"));
                        FormattedText.Foreground = new BrushConverter().ConvertFromString("#C8CCD1") as SolidColorBrush;
                        _EditBlock.Document.Blocks.Add(new Paragraph(FormattedText));
                        return;
                    }
                    if (_EditBlock.Document.Blocks.Count > 0)
                    {
                        HandleSelectionChange();
                    }
                }
            }
        }

        /// <summary>
        /// Reads each formatting property of the current selection and reflects it in the toggles,
        /// combo boxes and colour buttons. It dereferences EditBlock without a null check.
        /// </summary>
        public void HandleSelectionChange()
        {
            // The combo box handlers are detached so that setting SelectedValue below does not
            // call SetFormat. With an empty selection, SetFormat would select the whole document
            // and reformat it.
            FontStyleBox.SelectionChanged -= FontStyleBox_SelectionChanged;
            FontSizeBox.SelectionChanged -= FontSizeBox_SelectionChanged;


            // GetPropertyValue returns UnsetValue when the selection mixes values. For bold,
            // italic and underline, a mixed selection shows the toggle as checked.
            var Weight = EditBlock.Selection.GetPropertyValue(TextElement.FontWeightProperty);
            if (Weight != DependencyProperty.UnsetValue)
            {
                if ((FontWeight)Weight == FontWeights.Bold)
                {
                    BoldBtn.IsChecked = true;
                }
                else
                {
                    BoldBtn.IsChecked = false;
                }
            }
            else
            {
                BoldBtn.IsChecked = true;
            }

            var Style = EditBlock.Selection.GetPropertyValue(TextElement.FontStyleProperty);

            if (Style != DependencyProperty.UnsetValue)
            {
                if ((FontStyle)Style == FontStyles.Italic)
                {
                    ItalicBtn.IsChecked = true;
                }
                else
                {
                    ItalicBtn.IsChecked = false;
                }
            }
            else
            {
                ItalicBtn.IsChecked = true;
            }

            // Font sizes are stored in display pixels. They are converted back to device pixels
            // and rounded to an int so they match the integer items, for example a stored size
            // that converts to 15.6 selects the 16 entry.
            var Size = EditBlock.Selection.GetPropertyValue(TextElement.FontSizeProperty);
            if (Size != DependencyProperty.UnsetValue)
            {
                double SizeInPixels = DispUtil.DisplayPixelsToDevicePixelsText((double)Size);
                FontSizeBox.SelectedValue = (int)Math.Round(SizeInPixels);
            }
            else
            {
                FontSizeBox.SelectedIndex = -1;
            }

            var FontFam = EditBlock.Selection.GetPropertyValue(TextElement.FontFamilyProperty);
            if (FontFam != DependencyProperty.UnsetValue)
            {
                // The family name string is matched against the names the constructor added from
                // the system fonts.
                FontStyleBox.SelectedValue = (string)FontFam.ToString();
            }
            else
            {
                FontStyleBox.SelectedIndex = -1;
            }

            var txtDecor = EditBlock.Selection.GetPropertyValue(Inline.TextDecorationsProperty);

            if (txtDecor != DependencyProperty.UnsetValue)
            {
                if (((TextDecorationCollection)txtDecor).Count > 0)
                {
                    UnderlinedBtn.IsChecked = true;
                }
                else
                {
                    UnderlinedBtn.IsChecked = false;
                }
            }
            else
            {
                UnderlinedBtn.IsChecked = true;
            }

            // A mixed foreground shows an opaque black swatch.
            var TextColor = EditBlock.Selection.GetPropertyValue(TextElement.ForegroundProperty);
            if (TextColor != DependencyProperty.UnsetValue)
            {
                ForeGroundColorBtn.Background = (Brush)TextColor;
            }
            else
            {
                ForeGroundColorBtn.Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }

            var BackgroundColor = EditBlock.Selection.GetPropertyValue(TextElement.BackgroundProperty);
            if (BackgroundColor != DependencyProperty.UnsetValue)
            {
                BackGroundColorBtn.Background = (Brush)BackgroundColor;
            }
            else
            {
                // A mixed background shows a fully transparent swatch.
                BackGroundColorBtn.Background = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
            }

            // For a mixed baseline alignment neither toggle is touched, so the superscript and
            // subscript toggles keep their previous states.
            var valign = EditBlock.Selection.GetPropertyValue(Inline.BaselineAlignmentProperty);

            if (valign != DependencyProperty.UnsetValue)
            {
                if ((BaselineAlignment)valign == BaselineAlignment.Superscript)
                {
                    SuperScriptBtn.IsChecked = true;
                }
                else
                {
                    SuperScriptBtn.IsChecked = false;
                }

                if ((BaselineAlignment)valign == BaselineAlignment.Subscript)
                {
                    SubScriptBtn.IsChecked = true;
                }
                else
                {
                    SubScriptBtn.IsChecked = false;
                }
            }

            // Handlers are reattached only after every control has been updated.
            FontStyleBox.SelectionChanged += FontStyleBox_SelectionChanged;
            FontSizeBox.SelectionChanged += FontSizeBox_SelectionChanged;

        }

        /// <summary>
        /// Fills the font box with the system font names and the size box with fixed sizes, then
        /// preselects Arial and 16.
        /// </summary>
        public TextEditingToolbox()
        {
            InitializeComponent();

            UnderlinePen = new Pen(Brushes.Black, 1.5);
            foreach (FontFamily font in Fonts.SystemFontFamilies)
            {
                FontStyleBox.Items.Add(font.ToString());
            }
            if (FontStyleBox.Items.Count > 0)
            {
                // IndexOf returns -1 when Arial is not installed, which leaves the font box with
                // no selection.
                int index = FontStyleBox.Items.IndexOf("Arial");
                FontStyleBox.SelectedIndex = index;// Arial
            }
            FontSizeBox.Items.Add(12);
            FontSizeBox.Items.Add(14);
            FontSizeBox.Items.Add(16);
            FontSizeBox.Items.Add(18);
            FontSizeBox.Items.Add(24);
            FontSizeBox.Items.Add(36);
            FontSizeBox.Items.Add(48);
            if (FontSizeBox.Items.Count > 0)
            {
                int index = FontSizeBox.Items.IndexOf(16);
                FontSizeBox.SelectedIndex = index;// 16pt
            }
            IsTransformAllowed = false;
        }
        /// <summary>
        /// SelectedValue is null when the sync cleared the box, and in that case only focus is
        /// restored.
        /// </summary>
        private void FontStyleBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FontStyleBox.SelectedValue != null)
            {
                SetFormat(TextElement.FontFamilyProperty, new FontFamily(FontStyleBox.SelectedValue.ToString()));
            }
            HandleFocus();
        }
        private void FontSizeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            double FontSize = DispUtil.DevicePixelsToDisplayPixelsText(Convert.ToDouble(FontSizeBox.SelectedValue));
            SetFormat(TextElement.FontSizeProperty, FontSize);
            HandleFocus();
        }

        /// <summary>
        /// Moves four entries up the size list only if that entry exists. From 16 (index 2) it goes
        /// to 36 (index 6), from 18 (index 3) it stays, and from no selection (-1) it goes to 18.
        /// The index change fires FontSizeBox_SelectionChanged, which applies the size.
        /// </summary>
        private void BiggerFontBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EditBlock != null)
            {
                int CurInd = FontSizeBox.SelectedIndex;
                if (FontSizeBox.Items.Count > CurInd + 4)
                {
                    FontSizeBox.SelectedIndex += 4;
                }
            }
            HandleFocus();
        }

        /// <summary>
        /// Moves two entries down only if the result is not negative, so 16 (index 2) becomes 12
        /// and 14 (index 1) stays.
        /// </summary>
        private void SmallerFontBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EditBlock != null)
            {
                if (FontSizeBox.SelectedIndex - 2 >= 0)
                {
                    FontSizeBox.SelectedIndex -= 2;
                }
            }
            HandleFocus();
        }
        /// <summary>
        /// Shows a Windows Forms colour dialog and copies its ARGB into a WPF brush. The brush also
        /// goes to UnderlinePen, so later underlines take the new text colour.
        /// </summary>
        private void ForeGroundColorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EditBlock != null)
            {
                var colorDialog = new System.Windows.Forms.ColorDialog();

                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SolidColorBrush BrushColor = new SolidColorBrush(Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B));
                    ForeGroundColorBtn.Background = BrushColor;
                    UnderlinePen.Brush = BrushColor;
                    SetFormat(TextElement.ForegroundProperty, BrushColor);
                }
            }
            HandleFocus();
        }
        private void BackGroundColorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EditBlock != null)
            {
                var colorDialog = new System.Windows.Forms.ColorDialog();

                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SolidColorBrush BrushColor = new SolidColorBrush(Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B));
                    BackGroundColorBtn.Background = BrushColor;
                    SetFormat(TextElement.BackgroundProperty, BrushColor);
                }
            }

            HandleFocus();
        }


        public event EventHandler Closed;
        public event EventHandler Done;
        /// <summary>
        /// Up moves the grid 382 units upward with a negative top margin, and down restores a zero
        /// margin.
        /// </summary>
        private void shiftWindow(bool up)
        {
            if (up)
            {
                toolboxGrid.Margin = new Thickness(0, -382, 0, 0);
            }
            else
            {
                toolboxGrid.Margin = new Thickness(0, 0, 0, 0);
            }
        }
        /// <summary>
        /// Lifts the toolbox before the on-screen keyboard is shown.
        /// </summary>
        private void KeyboardBtn_Click(object sender, RoutedEventArgs e)
        {
            shiftWindow(true);
            WinGadgetsHelper.StartOnScreenKeyboard();
            HandleFocus();
        }
        private void FreehandBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// An empty selection is first widened with SelectAll, so the format applies to the whole
        /// document and the selection stays expanded. That SelectAll also fires SelectionChanged
        /// and resyncs the toolbar.
        /// </summary>
        public void SetFormat(DependencyProperty prop, object value)
        {
            if (EditBlock != null)
            {
                if (EditBlock.Selection.IsEmpty)
                {
                    EditBlock.SelectAll();
                }
                SetFormat(prop, value, EditBlock.Selection);
            }
        }
        /// <summary>
        /// Any value whose text parses as a number below 1 is replaced by the integer 1, so a font
        /// size of 0 becomes 1. Brushes, weights and alignments do not parse as numbers and pass
        /// through unchanged.
        /// </summary>
        private void SetFormat(DependencyProperty prop, object value, TextRange sel)
        {
            if (EditBlock != null)
            {
                double tryValue = 0;
                if (double.TryParse(value.ToString(), out tryValue))
                {
                    if (tryValue < 1)
                    {
                        value = 1;
                    }
                }
                // An exception from ApplyPropertyValue is swallowed, and the selection keeps its
                // old formatting.
                try
                {
                    sel.ApplyPropertyValue(prop, value);
                }
                catch (Exception) { }
            }
        }


        /// <summary>
        /// Applies the selected size as a plain double, without the device-to-display conversion
        /// used in FontSizeBox_SelectionChanged.
        /// </summary>
        private void FontSizeBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetFormat(TextElement.FontSizeProperty, (double)Convert.ToInt32(FontSizeBox.SelectedValue));
            HandleFocus();
        }

        /// <summary>
        /// The toggle's checked state after the click decides whether bold or normal weight is
        /// applied.
        /// </summary>
        private void BoldBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)BoldBtn.IsChecked)
            {
                SetFormat(TextElement.FontWeightProperty, FontWeights.Bold);
            }
            else
            {
                SetFormat(TextElement.FontWeightProperty, FontWeights.Normal);
            }
            HandleFocus();
        }

        private void ItalicBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)ItalicBtn.IsChecked)
            {
                SetFormat(TextElement.FontStyleProperty, FontStyles.Italic);
            }
            else
            {
                SetFormat(TextElement.FontStyleProperty, FontStyles.Normal);

            }
            HandleFocus();
        }

        private void UnderlinedBtn_Click(object sender, RoutedEventArgs e)
        {

            if ((bool)UnderlinedBtn.IsChecked)
            {
                // Each click builds a new decoration collection around the shared UnderlinePen.
                SetFormat(Inline.TextDecorationsProperty,
                    new TextDecorationCollection
                    {
                        new TextDecoration {Pen=UnderlinePen}
                    });
            }
            else
            {
                // An empty collection removes the underline.
                SetFormat(Inline.TextDecorationsProperty, new TextDecorationCollection { });
            }
            HandleFocus();
        }

        /// <summary>
        /// Besides the alignment, the size box steps down twice and the opposite toggle is cleared.
        /// Unchecking sets Baseline and steps up once by four entries, so 48 goes to 16 and back to
        /// 48. The null arguments are ignored by the click handlers.
        /// </summary>
        private void SubScriptBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)SubScriptBtn.IsChecked)
            {
                SetFormat(Inline.BaselineAlignmentProperty, BaselineAlignment.Subscript);
                SmallerFontBtn_Click(null, null);
                SmallerFontBtn_Click(null, null);
                SuperScriptBtn.IsChecked = false;
            }
            else
            {
                SetFormat(Inline.BaselineAlignmentProperty, BaselineAlignment.Baseline);
                BiggerFontBtn_Click(null, null);
            }
            HandleFocus();
        }


        /// <summary>
        /// Same sequence as SubScriptBtn_Click, but with superscript alignment.
        /// </summary>
        private void SuperScriptBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)SuperScriptBtn.IsChecked)
            {
                SetFormat(Inline.BaselineAlignmentProperty, BaselineAlignment.Superscript);
                SmallerFontBtn_Click(null, null);
                SmallerFontBtn_Click(null, null);
                SubScriptBtn.IsChecked = false;
            }
            else
            {
                SetFormat(Inline.BaselineAlignmentProperty, BaselineAlignment.Baseline);
                BiggerFontBtn_Click(null, null);
            }
            HandleFocus();
        }


        /// <summary>
        /// Gives keyboard focus back to the editor so typing continues after a toolbar action.
        /// </summary>
        private void HandleFocus()
        {
            if (EditBlock != null)
            {
                EditBlock.Focus();
            }
        }

        private void FontSizeBox_DropDownClosed(object sender, EventArgs e)
        {
            HandleFocus();
        }

        private void FontStyleBox_DropDownClosed(object sender, EventArgs e)
        {
            HandleFocus();
        }

        public void Close()
        {
            // Hides the keyboard before the fade starts.
            System.Console.WriteLine("Closing text tool box");
            WinGadgetsHelper.HideOnScreenKeyboard();
            // The callback runs after the fade. It removes the control from a Panel parent, then
            // raises Closed with null sender and arguments, so subscribers cannot identify the
            // toolbox from the event.
            AnimationHelper.DisappearSmoothly(this, (c, d) =>
            {
                // Cleanup
                if (this.Parent != null)
                    if (this.Parent is Panel)
                        (this.Parent as Panel).Children.Remove(this);
                Closed?.Invoke(null, null);
            });
        }

        /// <summary>
        /// Removes every block without reseeding a paragraph, because seeding happens only in the
        /// EditBlock setter. EditBlock is not null-checked here.
        /// </summary>
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            EditBlock.Document.Blocks.Clear();
        }
        private void ClearBtn_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            EditBlock.Document.Blocks.Clear();
        }
        /// <summary>
        /// Done is raised before Close, so subscribers see the editor content and the control still
        /// in place.
        /// </summary>
        private void HandleDone(object sender, TouchEventArgs e)
        {
            Done?.Invoke(this, EventArgs.Empty);
            Close();
        }

        private void DoneBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Done?.Invoke(this, EventArgs.Empty);
            Close();
        }

        private void ClearBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            EditBlock.Document.Blocks.Clear();
        }

        /// <summary>
        /// Closes without raising Done.
        /// </summary>
        private void CloseBtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
