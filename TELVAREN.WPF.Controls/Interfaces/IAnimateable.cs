namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Element with a show step and a close step that callers trigger.
    /// </summary>
    public interface IAnimateable
    {
        void Show();

        void Close();
    }
}
