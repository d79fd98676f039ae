using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Provide event data when stroke has been recognized
    /// </summary>
    public class StrokeRecognizedEventArgs
    {
        /// <summary>
        /// Recognized text
        /// </summary>
        public TextBlock RecognizedText;

        /// <summary>
        /// List of paths
        /// </summary>
        public IList<Path> Paths;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">Recognized text</param>
        /// <param name="paths">List of paths</param>
        public StrokeRecognizedEventArgs(TextBlock text, IList<Path> paths)
        {
            RecognizedText = text;
            Paths = paths;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StrokeRecognizedEventArgs()
        {
            // Leaves RecognizedText null but gives an empty Paths list. Callers can add to Paths
            // without a null check.
            Paths = new List<Path>();
        }
    }
}
