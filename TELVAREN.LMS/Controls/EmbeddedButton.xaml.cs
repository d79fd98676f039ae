/*
 * A user control acting as a button whose look follows IsSelected. Selecting it fills the border
 * blue, hides the second shadow, turns the text white and swaps in AltTitle. Deselecting restores
 * the AltFill brush (or no fill) and the original title. Presses and releases, real or made
 * through Click, go through HandleDown and HandleUp: a toggle button flips its selection on press,
 * a plain button is selected while held, and Clicked is raised on every release.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.LMS.Controls
{
  /// <summary>
  /// Interaction logic for EmbeddedButton.xaml
  /// </summary>
  public partial class EmbeddedButton : UserControl, IDisposable
  {
    public event EventHandler Clicked;

    public event EventHandler Selected;

    #region Accessors

    /// <summary>
    /// True from a press until the matching release or mouse leave, so leaving while pressed counts
    /// as a release.
    /// </summary>
    private Boolean IsDown;
    private Boolean _IsSelected;
    public Boolean IsSelected
    {
      get { return _IsSelected; }
      set
      {
        _IsSelected = value;
        if (value)
        {
          if (Selected != null)
          {
            // Raised on every set to true, even when already selected, and before the visuals
            // change; setting false raises nothing.
            Selected(this, null);
          }
          BorderRect.Fill = new SolidColorBrush(
            Color.FromArgb(255, 0, 97, 196));
          ShadowEffect2.Opacity = 0;
          TitleText.Foreground = Brushes.White;
          // Title is reassigned here, but OriginalTitle keeps the first value ever set, so
          // switching back restores it.
          if (_AltTitle != null)
          {
            this.Title = _AltTitle;
          }
        }
        else
        {
          if (AltFill != null)
          {
            BorderRect.Fill = AltFill;
          }
          else
          {
            BorderRect.Fill = null;
          }
          ShadowEffect2.Opacity = 0.5;
          TitleText.Foreground = new SolidColorBrush(
            Color.FromArgb(255, 51, 51, 51));
          if (_AltTitle != null)
          {
            this.Title = OriginalTitle;
          }
        }
      }
    }
    public Boolean IsToggleButton { get; set; }
    /// <summary>
    /// Also stored in AltFill so that deselection restores this brush instead of clearing the
    /// border.
    /// </summary>
    public Brush Fill
    {
      set
      {
        BorderRect.Fill = value;
        ShadowEffect1.Color = Colors.Black;
        ShadowEffect1.BlurRadius = 2;
        AltFill = value;
      }
    }
    /// <summary>
    /// Setting a text brush turns off DoToggle, so a plain (non-toggle) button no longer changes
    /// selection on press or release.
    /// </summary>
    public Brush TextBrush
    {
      set
      {
        TitleText.Foreground = value;
        ShadowEffect2.Opacity = 0;
        DoToggle = false;
      }
    }
    private Brush AltFill = null;
    private String _AltTitle;
    private String OriginalTitle;
    public String AltTitle
    {
      set { _AltTitle = value; }
    }
    /// <summary>
    /// Write-only. A value with a file extension, e.g. "icon.png", is loaded as a relative-URI
    /// image into Img and leaves TitleText unchanged; any other value, e.g. "Edit", becomes the
    /// text.
    /// </summary>
    public String Title
    {
      set 
      {
        if (OriginalTitle == null)
        {
          OriginalTitle = value;
        }
        if (Path.GetExtension(value).Length > 0)
        {
          Img.Source = new System.Windows.Media.Imaging.BitmapImage(new
            Uri(value, UriKind.Relative));
        }
        else
        {
          TitleText.Text = value;
        }
      }
    }
    #endregion Accessors

    #region Methods (7)
    
    /// <summary>
    /// Becomes false only through TextBrush; toggle buttons ignore it on press.
    /// </summary>
    private Boolean DoToggle = true;
    private void EmbeddedButton_MouseDown(object sender, MouseButtonEventArgs e)
    {
      HandleDown();
      // Marking the event handled stops it from reaching ancestor handlers registered without
      // handledEventsToo.
      e.Handled = true;
    }

    private void EmbeddedButton_MouseLeave(object sender, MouseEventArgs e)
    {
      // Leaving while pressed finishes the click: it deselects a plain button and raises Clicked,
      // so the later MouseUp elsewhere never reaches this control.
      if (IsDown)
      {
        HandleUp();
      }
    }

    private void EmbeddedButton_MouseUp(object sender, MouseButtonEventArgs e)
    {
      HandleUp();
      e.Handled = true;
    }

    private void HandleDown()
    {
      IsDown = true;
      if (IsToggleButton)
      {
        // A toggle button flips on press; HandleUp leaves its selection as it is.
        IsSelected = !IsSelected;
      }
      else
      {
        if (DoToggle)
        {
          IsSelected = true;
        }
      }
    }

    private void HandleUp()
    {
      IsDown = false;
      if (DoToggle && !IsToggleButton)
      {
        IsSelected = false;
      }
      // Raised on every release, whatever the toggle mode, after any deselection.
      if (Clicked != null)
      {
        Clicked(this, null);
      }
    }

    public void Dispose()
    {
      // Removing a freshly built delegate works because delegate equality compares target and
      // method.
      this.MouseDown -= new MouseButtonEventHandler(EmbeddedButton_MouseDown);
      this.MouseUp -= new MouseButtonEventHandler(EmbeddedButton_MouseUp);
      this.MouseLeave -= new MouseEventHandler(EmbeddedButton_MouseLeave);
    }
    
    /// <summary>
    /// A plain button briefly becomes selected (raising Selected), then is deselected, then raises
    /// Clicked.
    /// </summary>
    public void Click()
    {
      HandleDown();
      HandleUp();
    }

    #endregion Methods

    #region Constructors

    public EmbeddedButton()
    {
      InitializeComponent();
      this.MouseDown +=new MouseButtonEventHandler(EmbeddedButton_MouseDown);
      this.MouseUp += new MouseButtonEventHandler(EmbeddedButton_MouseUp);
      this.MouseLeave += new MouseEventHandler(EmbeddedButton_MouseLeave);
    }


    #endregion Constructors
  }
}
