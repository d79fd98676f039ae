/*
 * Dialog content that lets the user choose how many groups to split a student collection into.
 * When the control loads, it reveals one group button fewer than there are students. Checking a
 * button records its number and enables confirmation. Confirming closes the hosting dialog and
 * opens KGroupWindow modally with the chosen count and the same student collection.
 */
using log4net;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KGroupMaker.xaml
    /// </summary>
    public partial class KGroupMaker : UserControl
    {
        EmptyDialog ParentDialogHolder;
        public ObservableCollection<Student> StudentCollection { get; set; }
        protected static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(typeof(KGroupMaker));

        int NoOfGroups;

        public KGroupMaker(IEmptyDialog parent,ObservableCollection<Student> students)
        {
            InitializeComponent();
            // The host must be an EmptyDialog, because the cast throws InvalidCastException for
            // any other IEmptyDialog; its size is fixed here.
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            StudentCollection = students;
            this.Loaded += KGroupMaker_Loaded;

        }
               
        private void KGroupMaker_Loaded(object sender, RoutedEventArgs e)
        {
            //Show/Hide Group Radio Buttons
            ShowOrHideGroupButtons(StudentCollection.Count);
        }

        private void ShowOrHideGroupButtons(int noOfStudents )
        {
          
            // Reveals the first noOfStudents-1 children and stops early at the stack's child
            // count, so 4 students make children 0, 1 and 2 visible. With 0 or 1 student nothing
            // is shown, and no child is ever hidden here.
            for (int i = 0; i < noOfStudents-1; i++)
            {
                if (i == GroupsStack.Children.Count)
                    break;
                this.GroupsStack.Children[i].Visibility= Visibility.Visible;                
            }

        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }

        private void Confirmbtn_Click(object sender, RoutedEventArgs e)
        {
            //Close the window and Create Group Window
            ParentDialogHolder.Close();
            // NoOfGroups is whatever the last checked button set, and it stays 0 if no button was
            // checked.
            KGroupWindow groupWindow = new KGroupWindow(NoOfGroups,StudentCollection);
            groupWindow.ShowDialog();
        }

        private void Group_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton groupBtn = e.OriginalSource as ToggleButton;
            if (groupBtn != null)
            {
                // The button's content text must parse as a whole number, or Convert.ToInt16
                // throws; that number becomes the group count.
                NoOfGroups= Convert.ToInt16(groupBtn.Content.ToString());
                this.ConfirmBtn.IsEnabled=true;
            }
        }

       
    }
}
