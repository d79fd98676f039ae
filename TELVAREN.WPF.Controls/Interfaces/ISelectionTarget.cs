namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Marker with no members; it carries meaning only through its type.
    /// </summary>
    public interface ISelectionTarget
    {
    }
}
