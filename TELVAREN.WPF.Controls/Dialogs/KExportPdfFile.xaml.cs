/*
 * Shows a QR code and a text code for a PDF export while the owner works in the background. The
 * constructor sizes the parent dialog and puts a plain rectangle in the QR area. The owner later
 * calls GenerateQRCode to show the result, or StopLoadingAnimation if there is none to show; both
 * hide the loading overlay. Close lets the owner dismiss the dialog. The copy button puts the code
 * on the clipboard, and clicking the URL text opens it and raises DesktopMode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for KExportPdfFile.xaml
    /// </summary>
    public partial class KExportPdfFile : UserControl
    {
        private EmptyDialog ParentDialogHolder = null;

        public event EventHandler DesktopMode;
        public KExportPdfFile(IEmptyDialog parent)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;

            // A 192 by 192 filled rectangle holds the QR area until GenerateQRCode replaces the
            // content.
            Rectangle dummyQRCode = new Rectangle()
            {
                Width = 192,
                Height = 192,
                Fill = new SolidColorBrush(Color.FromArgb(64,52,73,94))
            };
            QrCodeImage.Content = dummyQRCode;

         


        }

        public void GenerateQRCode(string pdfFileData, string code)
        {
            QRCodeGenerator generator = new QRCodeGenerator();
            // Whatever LoadQRCode builds from pdfFileData becomes the button content, while the
            // separate code goes into the text box for copying.
            QrCodeImage.Content = generator.LoadQRCode(pdfFileData);
            codeTxtBx.Text = code;        
            loadingGrid.Visibility = Visibility.Collapsed;
        }

        public void StopLoadingAnimation()
        {
            loadingGrid.Visibility = Visibility.Collapsed;
        }

        public void Close()
        {
            ParentDialogHolder?.Close();
        }


        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the box's current text, so an empty box copies an empty string.
            Clipboard.SetText(codeTxtBx.Text);
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the address shown in UrlTxt and then tells the owner through DesktopMode,
            // passing null event arguments.
            System.Diagnostics.Process.Start(UrlTxt.Text);
            DesktopMode.Invoke(this, null);
        }
    }
}
