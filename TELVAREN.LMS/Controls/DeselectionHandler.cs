/*
 * Clears an ISelectable's selection when a mouse button is released on the reference panel, unless
 * the press began on the handled element or TreeHelper finds something of the handled element's
 * type above the released-on element. The handled element's MouseDown sets a flag that the panel's
 * MouseUp reads and then resets, so the two events must arrive in that order. Dispose detaches
 * both handlers.
 */
using System;
using System.Windows;
using TELVAREN.LMS.Controls.Abstract;
using TELVAREN.LMS.Helper;

namespace TELVAREN.LMS.Controls
{
  public class DeselectionHandler
  {
    #region Variables (3)

    /// <summary>
    /// Set by a press on the handled element, and checked by the next panel release, which then
    /// keeps the selection.
    /// </summary>
    private Boolean IsDown;
    private FrameworkElement Handled, RefPanel;
    private ISelectable Selectable;
    #endregion Variables

    #region Constructors
    public DeselectionHandler(FrameworkElement handled, FrameworkElement refPanel, ISelectable selectable)
    {
      RefPanel = refPanel;
      Handled = handled;
      Selectable = selectable;
      // Handlers are attached only when both elements are given; otherwise the handler does
      // nothing, and Dispose still checks each element for null.
      if (refPanel != null && handled != null)
      {
        Handled.MouseDown +=
          new System.Windows.Input.MouseButtonEventHandler(handled_MouseDown);
        RefPanel.MouseUp += 
          new System.Windows.Input.MouseButtonEventHandler(refPanel_MouseUp);
      }
    }
    #endregion Constructors

    private void refPanel_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      Object o = null;
      if (e.OriginalSource is FrameworkElement && Handled != null)
      {
        // Any non-null result from FindTypeInParents for the released-on element and Handled's
        // runtime type keeps the selection.
        o = TreeHelper.FindTypeInParents(e.OriginalSource as FrameworkElement, 
          Handled.GetType());
      }
      if (!IsDown && o == null && Selectable != null)
      {
        Selectable.IsSelected = false;
      }
      // Reset on every release, so a press on Handled protects only the one release that follows
      // it.
      IsDown = false;
    }

    private void handled_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      IsDown = true;
    }

    public void Dispose()
    {
      if (Handled != null)
      {
        Handled.MouseDown -= new System.Windows.Input.MouseButtonEventHandler(handled_MouseDown);
      }
      if (RefPanel != null)
      {
        RefPanel.MouseUp -= new System.Windows.Input.MouseButtonEventHandler(refPanel_MouseUp);
      }
    }
  }
}
