namespace TELVAREN.WPF.Controls.JSONParser
{
    /// <summary>
    /// Delegates for element events; each pairs the sender with its own event-args type.
    /// </summary>
    public delegate void ManipulationElementEventHanlder(object sender, ManipulationElementsEventArgs args);

    public delegate void MediaChangedElementsEventHanlder(object sender, MediaChangedElementsEventArgs args);

    public delegate void PageChangedElementsEventHanlder(object sender, PageChangedElementsEventArgs args);

    public delegate void PageAddingElementsEventHanlder(object sender, PageAddingElementsEventArgs args);

    public delegate void ItemRemoveElementsEventHanlder(object sender, ItemRemoveElementsEventArgs args);
}
