/*
 * A label showing an LMSFile or LMSFolder that serves as both a drag source and a drop target.
 * Mouse input is routed through a DoubleClickLogic bound to this control, and only its SingleClick
 * is passed on as Clicked. IsSelected switches between white text with the selection rectangle
 * visible and black shadowed text with it hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.LMS.Controls.Abstract;
using TELVAREN.LMS.Helper;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Controls
{
  /// <summary>
  /// Interaction logic for EmbeddedLabel.xaml
  /// </summary>
  public partial class EmbeddedLabel : UserControl, IDragable, IDropTarget, IDisposable
  {
    /// <summary>
    /// Built with this control in the constructor and disposed in Dispose.
    /// </summary>
    private DoubleClickLogic ClickLogic;

    public event EventHandler Clicked;

    #region Accessors

    public String Title
    {
      set { this.TitleText.Text = value; }
    }
    public Int32 Size
    {
      set { this.TitleText.FontSize = value; }
    }

    /// <summary>
    /// Gets or sets the file this label is representing
    /// </summary>
    public LMSFile File { get; set; }

    /// <summary>
    /// Gets or sets the folder that this label represents
    /// </summary>
    public LMSFolder Folder { get; set; }

    /// <summary>
    /// True from construction; a drag source is followed only while this is true and File is set.
    /// </summary>
    public Boolean DragEnabled { get; set; }
    public Boolean IsSelected
    {
      get { return _IsSelected; }
      set
      {
        _IsSelected = value;
        if (value)
        {
          this.TitleText.Foreground = Brushes.White;
          ShadowEffect.Opacity = 0;
          SelectedRect.Visibility = Visibility.Visible;
        }
        else
        {
          ShadowEffect.Opacity = 0.5;
          this.TitleText.Foreground = Brushes.Black;
          SelectedRect.Visibility = Visibility.Hidden;
        }
      }
    }
    private Boolean _IsSelected;
    #endregion

    #region Constructors
    public EmbeddedLabel()
    {
      InitializeComponent();
      DragEnabled = true;
      ClickLogic = new DoubleClickLogic(this);
      ClickLogic.SingleClick += new EventHandler(ClickLogic_SingleClick);
    }
    #endregion Constructors

    private void ClickLogic_SingleClick(object sender, EventArgs e)
    {
      if (Clicked != null)
      {
        Clicked(this, null);
      }
    }


    #region Dispose
    /// <summary>
    /// Unhooks and disposes the click logic and the loading animation, then drops the File and
    /// Folder references.
    /// </summary>
    public void Dispose()
    {
      ClickLogic.SingleClick -= new EventHandler(ClickLogic_SingleClick);
      ClickLogic.Dispose();
      LoadingAnim.Dispose();
      Folder = null;
      File = null;
    }
    #endregion

    /// <summary>
    /// Gives the label's rectangle in e's coordinates, used to outline this label as a drop target.
    /// </summary>
    public Rect GetBounds(FrameworkElement e)
    {
      return ElementHelper.GetBounds(this, e);
    }
  }
}
