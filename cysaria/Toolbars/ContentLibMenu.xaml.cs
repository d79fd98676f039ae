/*
 * Forwards a click on the library button to whatever handler is assigned to libraryClickHandler,
 * passing this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for ContentLibMenu.xaml
    /// </summary>
    public partial class ContentLibMenu : UserControl
    {


        public EventHandler libraryClickHandler;
        public ContentLibMenu()
        {
            InitializeComponent();
         }

        private void LibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no handler assigned, the click is simply ignored.
            if (libraryClickHandler != null)
            {
                libraryClickHandler(this, EventArgs.Empty);
            }
        }

    }
}
