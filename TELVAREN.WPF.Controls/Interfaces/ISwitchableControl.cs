using System.Windows;

namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Position is held as WPF alignments; SwitchPosition moves between positions.
    /// </summary>
    public interface ISwitchableControl
    {
        HorizontalAlignment HorizontalPosition { get; set; }

        VerticalAlignment VerticalPosition { get; set; }

        void SwitchPosition();
    }
}
