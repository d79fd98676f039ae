/*
 * Wraps the Windows Forms colour dialog for WPF colours. ShowDialog opens the dialog preset to
 * SelectedColor and copies the picked colour back on OK. Cancel leaves SelectedColor unchanged and
 * returns false, so the method never returns null.
 */
using System.Windows.Media;

namespace TELVAREN.Widgets
{
    /// <summary>
    /// Colour chooser over the Windows colour dialog.
    /// </summary>
    public class ColorDialog
    {
        public Color SelectedColor { get; private set; }

        public ColorDialog(Color color)
        {
            SelectedColor = color;
        }

        public bool? ShowDialog()
        {
            using (System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog())
            {
                dialog.Color = System.Drawing.Color.FromArgb(SelectedColor.A, SelectedColor.R, SelectedColor.G, SelectedColor.B);
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                SelectedColor = Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                return true;
            }
        }
    }
}
