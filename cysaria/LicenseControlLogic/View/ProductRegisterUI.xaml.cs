/*
 * Code-behind for a registration form whose DataContext is a ProductRegisterViewModel. It screens
 * keystrokes as they are typed: the phone box accepts only digits, and the serial box accepts only
 * letters and digits. Once the serial box holds MaxLength characters, it asks the view model to
 * validate the serial. Hyperlink clicks are handed to the operating system shell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Navigation;

namespace TELVAREN.QUATELOR.ScratchPad.LicenseControlLogic.View
{
    /// <summary>
    /// Interaction logic for ProductRegisterUI.xaml
    /// </summary>
    public partial class ProductRegisterUI : UserControl
    {
        public ProductRegisterUI()
        {
            InitializeComponent();

            // The Loaded handler only writes a trace line.
            Loaded += ProductRegisterUI_Loaded;
        }

        private void ProductRegisterUI_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("ProductRegisterUI_Loaded");
        }

        private void productSerialTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine("ProductRegisterUI productSerialTextBox_TextChanged");
            // Validation runs only when the text length equals MaxLength. If MaxLength were 16,
            // typing the 16th character fires it, and deleting one character and retyping it fires
            // it again.
            if (productSerialTextBox.Text.Length == productSerialTextBox.MaxLength)
            {
                (DataContext as ViewModel.ProductRegisterViewModel).ValidateProductSerialNo();
            }
        }

        private void phoneNoTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Console.WriteLine("ProductRegisterUI TextBlock_PreviewTextInput");
            // The pattern matches any run of non-digit characters. Setting Handled to true cancels
            // that input, so "5" is inserted and "5a" or "+" is rejected as a whole.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Console.WriteLine("ProductRegisterUI Hyperlink_RequestNavigate uri:"+e.Uri.AbsoluteUri);
            // The absolute URI is started as a shell process so the system's default handler opens
            // it. Handled stops WPF from also navigating.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void productSerialTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Console.WriteLine("ProductRegisterUI TextBlock_PreviewTextInput");
            // The result is inverted because Handled = true cancels the typed text.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            // Null, empty and whitespace-only text is refused, and every character must be a
            // Unicode letter or digit. So "A7" and "é" pass, while "-" and " " are refused.
            return !string.IsNullOrWhiteSpace(text) && (text.All(char.IsLetterOrDigit) && !text.Any(x => Char.IsWhiteSpace(x)));
        }
    }
}
