/*
 * Holds one student's identity, role, profile image and presence for a view. Only IsPresent raises
 * PropertyChanged, so a bound view refreshes when presence changes, but not when the other
 * properties are set after binding.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class Student : INotifyPropertyChanged
    {
        private bool isPresent;

        public string StudentRole { get; set; }
        public string StudentId { get; set; }
        public string StudentFirstName { get; set; }
        public string StudentLastName { get; set; }
        public string WelvitorId { get; set; }
        public string ProfileUrl { get; set; }
        public ImageSource ImageSource { get; set; }
        public bool IsImageAvailable { get; set; }

        public bool IsPresent
        {
            get { return isPresent; }
            set
            {
                // The event is raised on every set, even when the value is unchanged.
                isPresent = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPresent)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
