/*
 * Works out an element's rectangle in another element's coordinates, from its translated top-left
 * corner and its actual rendered size.
 */
using System.Windows;

namespace TELVAREN.LMS.Helper
{
  class ElementHelper
  {
    #region Methods (1)

    public static Rect GetBounds(FrameworkElement ele, FrameworkElement refEle)
    {
      Point p = ele.TranslatePoint(new Point(), refEle);
      return new Rect(p.X, p.Y,
        ele.ActualWidth, ele.ActualHeight);
    }


    #endregion Methods
  }
}
