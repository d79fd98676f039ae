using System.Windows;

namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// oldParent is the parent the element had before it left the tree.
    /// </summary>
    public interface IVisualTreeDisconnectedListener
    {
        void OnDisconnected(DependencyObject oldParent);
    }
}
