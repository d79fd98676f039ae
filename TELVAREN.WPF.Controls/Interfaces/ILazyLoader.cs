namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Implementers begin loading only when StartLoading is called on them.
    /// </summary>
    public interface ILazyLoader
    {
        void StartLoading();
    }
}
