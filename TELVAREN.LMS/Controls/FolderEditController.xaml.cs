/*
 * An edit toolbar with an edit button and a move button that acts on the current LMSFile through a
 * shared FolderEditPanel. Selecting it works only for an editable file: it shows the selection
 * border, deselects each ISelectable sibling of Selectable in its parent Panel, and fades itself
 * in. Deselecting fades it out, clears both buttons and closes the panel. The two buttons exclude
 * each other: each handler clears the other button and opens or closes the panel, and move mode
 * also sets DragEnabled.
 */
using System;
using System.Windows;
using TELVAREN.LMS.Controls.Abstract;
using TELVAREN.LMS.Logic;
using System.Windows.Controls;
using TELVAREN.LMS.Helper;

namespace TELVAREN.LMS.Controls
{
  /// <summary>
  /// Interaction logic for FolderEditController.xaml
  /// </summary>
  public partial class FolderEditController : UserControl, ISelectable
  {
    public event EventHandler EditActivated;
    public event EventHandler MoveActivated;
    public Boolean DragEnabled { get; set; }
    public Boolean EnableSelect { get; set; }

    public LMSFile File
    {
      get { return _File; }
      set
      {
        _File = value;
        // Disables and dims the move button for a non-movable file; a movable file set later does
        // not re-enable it.
        if (File != null && !File.IsMoveEnabled)
        {
          MoveBtn.IsEnabled = false;
          MoveBtn.Opacity = 0.3;
        }
      }
    }
    private LMSFile _File;
    public System.Windows.FrameworkElement Selectable { get; set; }
    public Border SelectionBorder
    {
      get { return _SelectionBorder; }
      set
      {
        // Only the first non-null border has its brush made transparent, so the border starts out
        // unhighlighted.
        if (_SelectionBorder == null && value != null)
        {
          _SelectionBorder = value;
          _SelectionBorder.BorderBrush.Opacity = 0;
        }
        else
        {
          _SelectionBorder = value;
        }
      }
    }
    private Border _SelectionBorder;

    public FolderEditPanel FolderEdit
    {
      get { return _FolderEdit; }
      set
      {
        _FolderEdit = value;
        if (FolderEdit != null)
        {
          // Whenever the panel reports an edit, both buttons are cleared.
          FolderEdit.Edited += delegate(object b, EventArgs e)
          {
            DeseletAll();
          };
        }
      }
    }
    private FolderEditPanel _FolderEdit;

    public Boolean IsSelected
    {
      get { return _IsSelected; }
      set
      {
        if (value)
        {
          // Ignored when already selected, when no file is set, or when the file is not editable,
          // so _IsSelected stays false.
          if (!IsSelected && File != null && File.IsEditable)
          {
            if (SelectionBorder != null)
            {
              SelectionBorder.BorderBrush.Opacity = 1;
            }
            if (Selectable != null && Selectable.Parent != null &&
              Selectable.Parent is System.Windows.Controls.Panel)
            {
              // _IsSelected becomes true only after this loop, so if this control is among the
              // children, its own deselection call does nothing.
              foreach (FrameworkElement fe in
                (Selectable.Parent as System.Windows.Controls.Panel).Children)
              {
                if (fe is ISelectable)
                {
                  (fe as ISelectable).IsSelected = false;
                }
              }
            }
            AnimationHelper.AppearSmoothly(this);
            if (!File.IsMoveEnabled)
            {
              MoveBtn.IsEnabled = false;
              MoveBtn.Opacity = 0.3;
            }
            _IsSelected = true;
          }
        }
        else
        {
          if (IsSelected)
          {
            // Leaving the selected state always turns move dragging off.
            DragEnabled = false;
            if (SelectionBorder != null)
            {
              SelectionBorder.BorderBrush.Opacity = 0;
            }
            AnimationHelper.DisappearSmoothly(this);
            DeseletAll();
            if (FolderEdit != null)
            {
              FolderEdit.Close(false, false);
            }
            _IsSelected = false;
          }
        }
      }
    }
    private Boolean _IsSelected;
    public Boolean IsEditSelected
    {
      get { return EditBtn.IsSelected; }
      set { EditBtn.IsSelected = value; }
    }
    public Boolean IsMoveSelected
    {
      get { return MoveBtn.IsSelected; }
      set { MoveBtn.IsSelected = value; }
    }

    #region Constructors
    public FolderEditController()
    {
      InitializeComponent();
      EnableSelect = true;
      DragEnabled = false;
      EditBtn.Clicked += new EventHandler(EditBtn_Clicked);
      MoveBtn.Selected += new EventHandler(MoveBtn_Selected);
    }
    #endregion Constructors

    /// <summary>
    /// Runs after each edit button click and reads the button's state after the click to decide
    /// whether to open the panel for renaming or close it.
    /// </summary>
    private void EditBtn_Clicked(object sender, EventArgs e)
    {
      if (EditActivated != null)
      {
        EditActivated(this, null);
      }
      // Setting false raises no Selected event on the move button, so MoveBtn_Selected does not
      // run here.
      MoveBtn.IsSelected = false;
      if (FolderEdit != null)
      {
        FolderEdit.HideInfo();
        if (IsEditSelected)
        {
          FolderEdit.Open(File, true);
          FolderEdit.RenameBox.TakeFocus();
        }
        else
        {
          FolderEdit.Close(false, false);
        }
      }
    }
    /// <summary>
    /// Runs only when the move button is set to selected, because EmbeddedButton raises Selected
    /// only on true.
    /// </summary>
    private void MoveBtn_Selected(object sender, EventArgs e)
    {
      if (MoveActivated != null)
      {
        MoveActivated(this, null);
      }
      EditBtn.IsSelected = false;
      if (FolderEdit != null)
      {
        FolderEdit.ShowInfo("Drag from here to move this to a folder");
        if (IsMoveSelected)
        {
          FolderEdit.Open(File, true);
          DragEnabled = true;
        }
        else
        {
          FolderEdit.Close(false, false);
          DragEnabled = false;
        }
      }
    }

    /// <summary>
    /// Clearing the buttons raises no events, so no handler re-enters from here.
    /// </summary>
    public void DeseletAll()
    {
      MoveBtn.IsSelected = false;
      EditBtn.IsSelected = false;
    }

    /// <summary>
    /// Unhooks and disposes both buttons, then drops its references. Setting File to null leaves
    /// the move button's state unchanged.
    /// </summary>
    public void Dispose()
    {
      EditBtn.Clicked -= new EventHandler(EditBtn_Clicked);
      MoveBtn.Selected -= new EventHandler(MoveBtn_Selected);
      EditBtn.Dispose();
      MoveBtn.Dispose();
      FolderEdit = null;
      SelectionBorder = null;
      File = null;
      Selectable = null;
    }
  }
}
