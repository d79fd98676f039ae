/*
 * Registers WPF attached properties that give UI elements extra state and exposes them as
 * extension-method getters and setters. The state is a page string, local, edited and rendered
 * flags, and a base width, height, angle, X and Y scale and ellipse geometry. Every accessor
 * throws ArgumentNullException for a null element. The geometric accessors redirect a GroupCanvas
 * to the element returned by its Get(0), so a group reads and stores those values on that element
 * rather than on itself. The flag and page accessors have no such redirect.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.Composition
{
    public static class UIElementProperties
    {
        #region Members - Mind Mapping
        /// <summary>
        /// Registered under the name "PageProperty" with a null default, so the accessor pair is
        /// GetPageProperty and SetPageProperty, and an element with no value set returns null.
        /// </summary>
        public static readonly DependencyProperty PageProperty =
            DependencyProperty.RegisterAttached("PageProperty", typeof(string), typeof(UIElementProperties),
                                                new FrameworkPropertyMetadata(null));

        #region Page Property

        /// <summary>
        /// Declared as an extension on UIElement, so callers can write element.GetPageProperty() as
        /// well as the static form.
        /// </summary>
        public static string GetPageProperty(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // The string cast also accepts the null that an element with no value set returns.
            return (string)element.GetValue(PageProperty);
        }

        public static void SetPageProperty(this UIElement element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(PageProperty, value);
        }

        #endregion Page Property
        #endregion Members - Mind Mapping

        #region Members

        /// <summary>
        /// These fields drop the usual Property suffix, and each is registered under its field
        /// name.
        /// </summary>
        public static readonly DependencyProperty IsLocalElement =
            DependencyProperty.RegisterAttached("IsLocalElement", typeof(bool), typeof(UIElementProperties),
                                                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so an element counts as rendered until it is set false.
        /// </summary>
        public static readonly DependencyProperty IsElementRendered =
            DependencyProperty.RegisterAttached("IsElementRendered", typeof(bool), typeof(UIElementProperties),
                                                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Base size defaults to 0.0, so an element never given a base size reads as zero wide and
        /// zero high.
        /// </summary>
        public static readonly DependencyProperty BaseWidth =
            DependencyProperty.RegisterAttached("BaseWidth", typeof(double), typeof(UIElementProperties),
                                                new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty BaseHeight =
            DependencyProperty.RegisterAttached("BaseHeight", typeof(double), typeof(UIElementProperties),
                                                new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty BaseAngle =
           DependencyProperty.RegisterAttached("BaseAngle", typeof(double), typeof(UIElementProperties),
                                               new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// The default is a single zero-radius ellipse at the origin, created once at registration
        /// and shared by every element that has no value of its own.
        /// </summary>
        public static readonly DependencyProperty EllipseGeometry =
           DependencyProperty.RegisterAttached("EllipseGeometry", typeof(Geometry), typeof(UIElementProperties),
                                               new FrameworkPropertyMetadata(new EllipseGeometry(new System.Windows.Point(0, 0), 0, 0)));

        /// <summary>
        /// Scale defaults to 1.0, the identity factor, unlike the size and angle defaults of 0.0.
        /// </summary>
        public static readonly DependencyProperty BaseScaleX =
           DependencyProperty.RegisterAttached("BaseScaleX", typeof(double), typeof(UIElementProperties),
                                               new FrameworkPropertyMetadata(1.0));

        public static readonly DependencyProperty BaseScaleY =
           DependencyProperty.RegisterAttached("BaseScaleY", typeof(double), typeof(UIElementProperties),
                                               new FrameworkPropertyMetadata(1.0));

        /// <summary>
        /// Defaults to false, like IsLocalElement.
        /// </summary>
        public static readonly DependencyProperty IsEditedElement =
            DependencyProperty.RegisterAttached("IsEditedElement", typeof(bool), typeof(UIElementProperties),
                                                new FrameworkPropertyMetadata(false));

        #endregion Members

        #region Accessors
        #region IsLocalElement
        /// <summary>
        /// No GroupCanvas redirect here: the flag is read from the element itself, whether or not
        /// it is a group.
        /// </summary>
        public static bool GetIsLocalElement(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool)element.GetValue(IsLocalElement);
        }

        public static void SetIsLocalElement(this UIElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(IsLocalElement, value);
        }
        #endregion IsLocalElement

        #region IsElementRendered
        /// <summary>
        /// Reads the element directly; an element never set returns the true default.
        /// </summary>
        public static bool GetIsElementRendered(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool)element.GetValue(IsElementRendered);
        }

        public static void SetIsElementRendered(this UIElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(IsElementRendered, value);
        }
        #endregion IsElementRendered

        #region BaseWidth
        public static double GetBaseWidth(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // The is-check also matches subclasses of GroupCanvas. For any of them, the base width
            // lives on the element returned by Get(0), not on the group.
            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                return (double)groupCanvas.Get(0).GetValue(BaseWidth);
            }

            return (double)element.GetValue(BaseWidth);
        }

        /// <summary>
        /// Example: SetBaseWidth(group, 200) writes 200 on group.Get(0). GetBaseWidth(group) then
        /// returns 200, while group.GetValue(BaseWidth) is still 0.0.
        /// </summary>
        public static void SetBaseWidth(this UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                groupCanvas.Get(0).SetValue(BaseWidth, value);
                // Returning here keeps the value off the group itself, so only the redirected
                // element holds it.
                return;
            }

            element.SetValue(BaseWidth, value);
        }
        #endregion BaseWidth

        #region BaseHeight
        /// <summary>
        /// Uses the same redirect as BaseWidth, so a group's width and height come from the same
        /// element.
        /// </summary>
        public static double GetBaseHeight(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                return (double)groupCanvas.Get(0).GetValue(BaseHeight);
            }

            return (double)element.GetValue(BaseHeight);
        }

        public static void SetBaseHeight(this UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                groupCanvas.Get(0).SetValue(BaseHeight, value);
                return;
            }

            element.SetValue(BaseHeight, value);
        }
        #endregion BaseHeight

        #region BaseAngle
        /// <summary>
        /// Follows the BaseWidth pattern. The value is stored exactly as given, with no range
        /// normalisation.
        /// </summary>
        public static double GetBaseAngle(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                return (double)groupCanvas.Get(0).GetValue(BaseAngle);
            }

            return (double)element.GetValue(BaseAngle);
        }

        public static void SetBaseAngle(this UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                groupCanvas.Get(0).SetValue(BaseAngle, value);
                return;
            }

            element.SetValue(BaseAngle, value);
        }
  

        #endregion BaseAngle

        #region GetEllipseGeometry
        /// <summary>
        /// For a group, the geometry comes from its Get(0) element. With no value set, the shared
        /// default ellipse is returned.
        /// </summary>
        public static Geometry GetEllipseGeometry(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("ellipsegeometry");
            }

            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                return (Geometry)groupCanvas.Get(0).GetValue(EllipseGeometry);
            }

            return (Geometry)element.GetValue(EllipseGeometry);
        }

        /// <summary>
        /// Setting a group's geometry replaces the value on group.Get(0) only.
        /// </summary>
        public static void SetEllipseGeometry(this UIElement element, Geometry value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("ellipsegeometry");
            }
            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                groupCanvas.Get(0).SetValue(EllipseGeometry, value);
                return;
            }

            element.SetValue(EllipseGeometry, value);
        }


        #endregion GetEllipseGeometry

        #region BaseScaleX
        /// <summary>
        /// For a group, the X and Y scale are read from the same redirected element as size and
        /// angle.
        /// </summary>
        public static double GetBaseScaleX(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                return (double)groupCanvas.Get(0).GetValue(BaseScaleX);
            }

            return (double)element.GetValue(BaseScaleX);
        }

        public static void SetBaseScaleX(this UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
              groupCanvas .Get(0).SetValue(BaseScaleX, value);
                return;
            }

            element.SetValue(BaseScaleX, value);
        }
        #endregion BaseScaleX

        #region BaseScaleY
        public static double GetBaseScaleY(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
                return (double)groupCanvas.Get(0).GetValue(BaseScaleY);
            }
            return (double)element.GetValue(BaseScaleY);
        }

        /// <summary>
        /// Writes to group.Get(0) like SetBaseScaleX, so the scale pair stays on one element.
        /// </summary>
        public static void SetBaseScaleY(this UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element is Composition.GroupCanvas)
            {
                var groupCanvas = element as Composition.GroupCanvas;
              groupCanvas.Get(0).SetValue(BaseScaleY, value);
                return;
            }

            element.SetValue(BaseScaleY, value);

        }
        #endregion BaseScaleY

        #region IsEditedElement
        /// <summary>
        /// Like IsLocalElement, this flag is stored on the element itself even when it is a
        /// GroupCanvas. A group and its Get(0) element therefore carry separate flags.
        /// </summary>
        public static bool GetIsEditedElement(this UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool)element.GetValue(IsEditedElement);
        }

        public static void SetIsEditedElement(this UIElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Setting the flag on a group does not reach the element returned by its Get(0).
            element.SetValue(IsEditedElement, value);
        }
        #endregion IsEditedElement
 
        #endregion Accessors
    }
}
