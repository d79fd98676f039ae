namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Keeps setup in Init, separate from construction, for each implementer.
    /// </summary>
    public interface IInitializable
    {
        void Init();
    }
}
