/*
 * Collects a stream platform, URL and key for a live broadcast inside a host EmptyDialog sized 668
 * by 375. Choosing a platform sets CurrentStreamType and asks the KLiveBroadcastViewModel, which
 * is also the DataContext, to fill the URL for that type. Edits to the URL and key boxes are
 * reported to the same view model along with the current type. Confirm raises LiveBroadcastEvent
 * and cancel raises LiveCancelledEvt; both then close the host and hide the on-screen keyboard.
 * Minimize only raises ToDesktopRequested and leaves the dialog open.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TELVAREN.Utils.Helpers;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for KLiveBroadcastDlg.xaml
    /// </summary>
    public partial class KLiveBroadcastDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KLiveBroadcastDlg));
        private EmptyDialog ParentDialogHolder;
        private TELVAREN.WPF.Controls.Composition.KLiveBroadcastViewModel liveBroadcastViewModel;
        /// <summary>
        /// Stays custom until the platform combo box reports a selection.
        /// </summary>
        private KSTREAM_TYPE CurrentStreamType = KSTREAM_TYPE.STREAM_CUSTOM;

        public event EventHandler<StreamDetails> LiveBroadcastEvent;
        public event EventHandler LiveCancelledEvt;
        public event EventHandler ToDesktopRequested;

        public KLiveBroadcastDlg(IEmptyDialog parent)
        {
           

            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            liveBroadcastViewModel = new KLiveBroadcastViewModel();
            DataContext = liveBroadcastViewModel;
        }

        private void PlatformCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Positions 0, 1 and 2 map to YouTube, Facebook and custom; any other index, such as
            // -1 when nothing is selected, leaves the type and URL unchanged.
            switch(PlatformCB.SelectedIndex)
            {
                case 0:
                    {
                        CurrentStreamType = KSTREAM_TYPE.STREAM_YOUTUBE;
                        PopulateStreamUrl();
                        break;
                    }

                case 1:
                    {
    CurrentStreamType = KSTREAM_TYPE.STREAM_FACEBOOK;
                        PopulateStreamUrl();
                        break;
                    }
                case 2:
                    {
                        CurrentStreamType = KSTREAM_TYPE.STREAM_CUSTOM;
                        PopulateStreamUrl();
                        break;
                    }
            }
        }

        private void PopulateStreamUrl()
        {
            // These handlers can run while InitializeComponent is still building the controls,
            // before the constructor assigns the view model, hence the null checks.
            if(liveBroadcastViewModel!=null)
            {
                liveBroadcastViewModel.PopulateStreamUrl(CurrentStreamType);
            }
        }

        private void streamKeyTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (liveBroadcastViewModel != null)
            {
                liveBroadcastViewModel.StreamKeyChanged(CurrentStreamType);
            }
        }

        private void streamUrlTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (liveBroadcastViewModel != null)
            {
                liveBroadcastViewModel.StreamUrlChanged(CurrentStreamType);
            }
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("Live Broadcast confirm clicked");
            // The details are read straight from the text boxes at the moment of confirming,
            // paired with the last platform type chosen.
            LiveBroadcastEvent?.Invoke(this, new StreamDetails { StreamKey = streamKeyTxt.Text, StreamType = CurrentStreamType, StreamURL = streamUrlTxt.Text });
            ParentDialogHolder.Close();
            WinGadgetsHelper.HideOnScreenKeyboard();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("Live Broadcast cancel clicked");
            LiveCancelledEvt?.Invoke(this, EventArgs.Empty);
            ParentDialogHolder.Close();
            WinGadgetsHelper.HideOnScreenKeyboard();
        }

        private void MinimizeBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("Live Broadcast minimize clicked");
            // Raised with null args; unlike confirm and cancel, the host stays open and the
            // keyboard is not hidden.
            ToDesktopRequested?.Invoke(this, null);
        }
    }
}
