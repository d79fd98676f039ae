namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// IsTransformAllowed states whether this element may take a transform.
    /// </summary>
    public interface ICanIgnoreTransform
    {
        bool IsTransformAllowed { get; set; }
    }
}
