namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler
{
    /// <summary>
    /// Allows access to whether a handler is active.
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// Gets or sets whether the handler is handling its associated action.
        /// </summary>
        bool IsHandling { get; set; }
    }

}
