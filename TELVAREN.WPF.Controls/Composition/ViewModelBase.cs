/*
 * Base class for view models that raises PropertyChanged. When no name is passed, the caller's
 * member name is filled in automatically.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TELVAREN.WPF.Controls.Composition
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises one notification per name, in the given order, for example for dependent
        /// properties.
        /// </summary>
        public void OnPropertyChanged(params string[] propertyNames)
        {
            foreach (string propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
