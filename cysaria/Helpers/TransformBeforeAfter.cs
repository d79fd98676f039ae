/*
 * Pairs an element with the transform it had before a change and the one after it, so either state
 * can be restored.
 */
using System.Windows;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Helpers
{
    public class TransformBeforeAfter
    {
        public FrameworkElement Owner { get; set; }
        public Transform TransformBefore { get; set; }
        public Transform TransformAfter { get; set; }

        /// <summary>
        /// TransformAfter starts as null here; it can be set later through its property.
        /// </summary>
        public TransformBeforeAfter(FrameworkElement owner, Transform before) : this(owner, before, null) {
        }

        public TransformBeforeAfter(FrameworkElement owner, Transform before, Transform after) {
            this.Owner = owner;
            this.TransformBefore = before;
            this.TransformAfter = after;
        }
    }
}
