namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments
{
    /// <summary>
    /// Specifies the method that will handle the event when a shape is selected.
    /// </summary>
    /// <param name="source"> The object which raised this event. </param>
    /// <param name="args"> The event data. </param>
    public delegate void ShapeSelectedEventHandler(object source, ShapeSelectedEventArgs args);
}
