/*
 * Edits the file, sound and web-address settings of an item action attached to a target element,
 * inside a host dialog. The constructor looks for an existing ItemActionWrapper under the target
 * and copies its values into the three text boxes. Confirming by click, touch or Return closes the
 * host dialog and runs the same apply path. That path either changes the existing action in place
 * or builds a new action and wrapper. It then raises Closing with the values before the edit and
 * the edited action, and forwards ItemDropped and OpenBrowserEvent from newly created actions.
 */
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.IO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELVAREN.Utils.IO;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public partial class ApplyItemActionDialog : UserControl
    {
        /// <summary>
        /// Host dialog that wraps this control; OkBtn_Click closes it before anything else.
        /// </summary>
        public IEmptyDialog Dialog;
        public FrameworkElement Target;
        /// <summary>
        /// Set only when the constructor finds a wrapper; its presence decides whether OK edits in
        /// place or creates a new wrapper.
        /// </summary>
        ItemActionWrapper ExistingWrapper;

        public ApplyItemActionDialog(IEmptyDialog dialog, FrameworkElement targetElement)
        {
            InitializeComponent();

            PlaySoundTitle.Text = LangSource.Get("PlaySound");
            OpenFileTitle.Text = LangSource.Get("OpenFile");
            OpenUrlTitle.Text = LangSource.Get("OpenUrl");

            Dialog = dialog;
            Target = targetElement;
            OkBtn.TouchDown += OkBtn_TouchDown;

            // Only a GroupCanvas with at least one child is searched; for any other target the
            // boxes start empty and OK creates a new action.
            if (Target is GroupCanvas && (Target as GroupCanvas).Children.Count > 0)
            {
                GroupCanvas temp = Target as GroupCanvas;

                // The wrapper is looked for either as the first child of the canvas returned here
                // or as that canvas itself.
                temp = GroupCanvas.GetBottomMostGroupParentWithOneChild(temp);

                ItemActionWrapper wrap = null;

                if (temp != null && temp.Children != null && temp.Children.Count > 0 && (temp as GroupCanvas).Children[0] is ItemActionWrapper)
                {
                    wrap = (temp as GroupCanvas).Children[0] as ItemActionWrapper;
                }
                else if (temp is ItemActionWrapper)
                {
                    wrap = (temp as ItemActionWrapper);
                }


                if (wrap != null)
                {
                    ExistingWrapper = wrap;

                    ItemAction existingAction = ExistingWrapper.Action;

                    // A wrapper without an action leaves the boxes empty, but ExistingWrapper is
                    // still set.
                    if (existingAction != null)
                    {
                        SoundTextBox.Text = existingAction.SoundPath;
                        UrlTextBox.Text = existingAction.WebUri;
                        FileTextBox.Text = existingAction.FilePath;

                    }


                }
            }

            this.KeyUp += ApplyItemActionDialog_KeyUp;
        }

        private void OkBtn_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch runs the same path as a click; marking the touch handled stops it from routing
            // further.
            OkBtn_Click(null, null);

            e.Handled = true;
        }

        private void ApplyItemActionDialog_KeyUp(object sender, KeyEventArgs e)
        {
            // Return anywhere inside the control confirms, because the handler sits on the control
            // rather than on a text box.
            if (e.Key == Key.Return)
            {
                OkBtn_Click(null, null);
            }
        }

        public event DropLayerEventHandler ItemDropped;

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // The host closes even when the target has no Panel parent, in which case nothing is
            // applied and Closing is not raised.
            Dialog.Close();



            if (Target.Parent != null && Target.Parent is Panel)
            {
                // Receives the values the action had before this edit; when a new action is
                // created it stays a default ItemAction, so Closing receives empty previous
                // values.
                ItemAction CreationValuesOfNew = new ItemAction();
                ItemAction action = new ItemAction();

                if (ExistingWrapper != null)
                {
                    ExistingWrapper.Action.ApplyValuesTo(CreationValuesOfNew);

                    // The existing action is changed in place, so the wrapper shows the new values
                    // without being rebuilt.
                    action = ExistingWrapper.Action;
                }

                action.FilePath = FileTextBox.Text;
                action.SoundPath = SoundTextBox.Text;
                action.WebUri = UrlTextBox.Text;

                if (ExistingWrapper == null)
                {
                    // Only new actions get these subscriptions; an existing action keeps whatever
                    // handlers it already had.
                    action.ItemDropped += action_ItemDropped;
                    action.OpenBrowserEvent += action_OpenBrowserEvent;

                    new ItemActionWrapper(action, Target);
                }
                
                if (Closing != null)
                {
                    // Subscribers get the values before the edit and the edited action, so they
                    // can compare the two or undo the change.
                    Closing(this, new ItemActionDialogClosingEventArgs(CreationValuesOfNew, action));
                }
            }
        }

        private void action_OpenBrowserEvent(object sender, EventArgs e)
        {
            if (OpenBrowserEvent != null)
            {
                OpenBrowserEvent(sender, null);
            }
        }

        private void action_ItemDropped(object sender, DropLayerEventArgs e)
        {
            if (ItemDropped != null)
            {
                ItemDropped(sender, e);
            }
        }

        public event EventHandler OpenBrowserEvent;

        private void SearchFileBtn_Click(object sender, RoutedEventArgs e)
        {
            string path = FileImporter.GetPathFromDialog();
                       
            this.FileTextBox.Text = path;
            // Focus moves to the last element in the focus scope after the file path is filled in.
            SearchFileBtn.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
        }

        private void SearchSoundFileBtn_Click(object sender, RoutedEventArgs e)
        {
            string path = FileImporter.GetFilenameFromDialog(FileTypes.Audio);
                       
            this.SoundTextBox.Text = path;
            // Unlike the file picker, focus moves to the next element here.
            SearchSoundFileBtn.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public event ItemActionDialogClosingEventHandler Closing;
    }
}
