/*
 * Makes a detached copy of a WPF element by writing it to XAML in memory and reading it back. If
 * the copy is a GroupCanvas that is not a fixed group, the group is dissolved and its copied
 * children are returned one by one. Otherwise the copy itself is returned as a one-item list. Each
 * returned element is passed to TransformHelper.Transform with 10 and 10. Any exception is logged
 * at debug level and yields null, as does a reload that produces no FrameworkElement.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using TELVAREN.WPF.Controls.IO;
using System.Windows.Media;
using System.Windows.Markup;
using System.IO;
using System.Windows.Ink;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Helpers;
using log4net;
using TELVAREN.WPF.Controls.Composition;


namespace TELVAREN.QUATELOR.ScratchPad.Helpers
{
    public class CopyHelper
    {

        protected static readonly ILog log = LogManager.GetLogger(typeof(CopyHelper));

        public static IList<FrameworkElement> Copy(FrameworkElement e)
        {
            try
            {
                FrameworkElement element = null;
                // The XAML round trip is what makes the result a new object tree. The stream is
                // rewound to 0 before loading, since XamlReader reads from the current position.
                using (MemoryStream ms = new MemoryStream()) {
                    using (PersistencePreparer pp = new PersistencePreparer(e))
                    {
                        // Start runs before XamlWriter.Save, and the preparer is disposed only
                        // after the reload, so whatever it sets up stays in place for the whole
                        // round trip.
                        pp.Start();
                        XamlWriter.Save(e, ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        element = XamlReader.Load(ms) as FrameworkElement;
                    }
                }

                IList<FrameworkElement> elementList = new List<FrameworkElement>();
                if (element != null)
                {
                    // A fixed group is copied as one element, while a loose group gives back its
                    // children instead of itself.
                    if (element is GroupCanvas && !(element as GroupCanvas).IsFixedGroup) {
                        GroupCanvas gc = element as GroupCanvas;

                        // Children are gathered into the list first, because removing them from
                        // gc.Children while iterating it would change the collection under the
                        // enumerator.
                        foreach (FrameworkElement gch in gc.Children)
                        {
                            elementList.Add(gch);
                        }
                        
                        foreach (FrameworkElement new_child in elementList)
                        {
                        	gc.Remove(new_child);
                        	TELVAREN.WPF.Controls.Helpers.TransformHelper.Transform(new_child, 10, 10);
                        }
                        
                        return elementList;

                    }
                    else{
                        TELVAREN.WPF.Controls.Helpers.TransformHelper.Transform(element, 10, 10);
                        
                        elementList.Add(element);
                        return elementList;
                    }

                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            return null;
        }
    }
}
