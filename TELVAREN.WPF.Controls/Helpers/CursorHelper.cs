using System.Windows.Input;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Cursor of the ink canvas
    /// </summary>
    public class CursorHelper
    {
        /// <summary>
        /// Always the system pen cursor.
        /// </summary>
        public Cursor Cursor
        {
            get { return Cursors.Pen; }
        }
    }
}
