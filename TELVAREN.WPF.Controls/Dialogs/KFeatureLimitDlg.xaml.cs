/*
 * Notice dialog naming a feature. The constructor stores the name and binds the control to itself
 * so the XAML can show FeatureName, and the single button closes the host.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using log4net;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for KFeatureLimitDlg.xaml
    /// </summary>
    public partial class KFeatureLimitDlg : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(KFeatureLimitDlg));

        private EmptyDialog ParentDialogHolder;

        /// <summary>
        /// Defaults to "feature", but the constructor always overwrites it with its argument, even
        /// null.
        /// </summary>
        public string FeatureName { get; set; } = "feature";

        public KFeatureLimitDlg(IEmptyDialog parent, string featurename)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            FeatureName = featurename;
            this.DataContext = this;
        }

        private void Confirmbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }
    }
}
