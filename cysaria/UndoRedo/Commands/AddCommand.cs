/*
 * Undoable command that puts one element into a fallback panel, initializes it (or every
 * descendant of a group), and fades it in. UnExecute fades the element out, then detaches it from
 * whatever panel holds it and calls its deletion hooks. The XAML string round trip lets the same
 * element be rebuilt as a new instance that targets the same fallback panel.
 */
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Resources;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    /// <summary>
    /// AddCommand is pretty self explanatory
    /// </summary>
    public class AddCommand : INCommand
    {
        /// <summary>
        /// Within this class it is written to only from UnExecute's catch block.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(AddCommand));

        private FrameworkElement _Element;

        /// <summary>
        /// The type.
        /// </summary>
        public CommandTypes Type { get { return CommandTypes.Add; } }

        /// <summary>
        /// Gets or sets the backfall parent
        /// </summary>
        public Panel BackFallParent { get; set; }

        /// <summary>
        /// Gets or sets the element wat will be added
        /// </summary>
        public FrameworkElement Element
        {
            get { return this._Element; }
            set { this._Element = value; }
        }

        /// <summary>
        /// This command adds a frameworkelement to the given panel
        /// </summary>
        /// <param name="element">The element which will be added</param>
        /// <param name="backfallparent">The panel where it will be added to</param>
        public AddCommand(FrameworkElement element, Panel backfallparent)
        {
            this.Element = element;
            this.BackFallParent = backfallparent;
        }

        public void Execute()
        {
            // Any exception from placing, initializing or animating the element is caught and
            // discarded, so Execute never throws and HistoryWorker.Do records the command either
            // way.
            try
            {
                // The element is added only when it has no parent and is not already among the
                // children, so running Execute again on an element that is still attached does not
                // re-add it. If BackFallParent is null, the element is still initialized and
                // animated.
                if (BackFallParent != null && !this.BackFallParent.Children.Contains(this.Element) && this.Element.Parent == null)
                {
                    this.BackFallParent.Children.Add(this.Element);
                }

                // For a group, Init runs on each element that GetAllTreeChildren yields; otherwise
                // it runs on the element alone.
                if (this.Element is GroupCanvas)
                {
                    foreach (FrameworkElement elem in GroupCanvas.GetAllTreeChildren(this.Element as GroupCanvas))
                    {
                        if (elem is IInitializable) { (elem as IInitializable).Init(); }
                    }
                }
                else
                {
                    if (this.Element is IInitializable) { (this.Element as IInitializable).Init(); }
                }

                AnimationHelper.AppearSmoothly(this.Element);
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// The Unexecute method removes the element from its parent panel after a smooth disappear animation.
        /// </summary>
        public void UnExecute()
        {
            try
            {
                // Only a Panel parent is handled. The actual removal runs in the animation's
                // completion callback, so the element stays attached until the fade ends.
                if (this.Element.Parent != null && this.Element.Parent is Panel)
                {
                    AnimationHelper.DisappearSmoothly(this.Element, new EventHandler((object c, EventArgs d) =>
                    {
                        if (this.Element.Parent != null) //a missing parent means the element was already removed
                        {
                            (this.Element.Parent as Panel).Children.Remove(this.Element);

                            // These deletion hooks mirror the Init pass in Execute: either every
                            // group descendant or the single element.
                            if (this.Element is GroupCanvas)
                            {
                                foreach (FrameworkElement elem in GroupCanvas.GetAllTreeChildren(this.Element as GroupCanvas))
                                {
                                    if (elem is IItemDeleted)
                                    {
                                        (elem as IItemDeleted).OnDeleted();
                                    }
                                }
                            }
                            else
                            {
                                if (this.Element is IItemDeleted)
                                {
                                    (this.Element as IItemDeleted).OnDeleted();
                                }
                            }
                        }
                    }));

                }
            }
            catch (Exception e)
            {
                log.Debug(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                log.Debug(e.Message);
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// The XAML produced here is what getINCommadFromObjCodeString parses back into a separate
        /// element instance.
        /// </summary>
        public String getCommandObjCodeString()
        {
            return XamlWriter.Save(this.Element);
        }

        public INCommand getINCommadFromObjCodeString(String objCode)
        {
            // The new command reuses this command's fallback panel. A parse result that is not a
            // FrameworkElement becomes a null Element, which makes Execute fail inside its try
            // block and do nothing.
            return new AddCommand(XamlReader.Parse(objCode) as FrameworkElement, this.BackFallParent);
        }
    }
}
