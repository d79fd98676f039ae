namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Lock state that outside code can both read and set.
    /// </summary>
    public interface ILockable
    {
        bool IsLocked { get; set; }
    }
}
