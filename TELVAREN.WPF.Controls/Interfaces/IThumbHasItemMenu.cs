namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Settable ItemBlocked flag for thumbs that have an item menu.
    /// </summary>
    public interface IThumbHasItemMenu
    {
        bool ItemBlocked { get; set; }
    }
}
