namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Gives an element an OnDeleted hook for reacting to its own deletion.
    /// </summary>
    public interface IItemDeleted
    {
        void OnDeleted();
    }
}
