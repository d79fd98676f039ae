namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Empty marker interface; implementers gain no members or behavior from it.
    /// </summary>
    public interface IHasInternalControls
    {
    }
}
