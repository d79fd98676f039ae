using System.IO;

namespace TELVAREN.WPF.Controls.Properties
{
    /// <summary>
    /// Embedded resources of the controls
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Click sound of the buttons (WAV)
        /// </summary>
        public static UnmanagedMemoryStream beep2
        {
            // A new stream is returned on each call, so the caller disposes it. It is null if the
            // resource name is not found in the assembly.
            get
            {
                return (UnmanagedMemoryStream)typeof(Resources).Assembly.GetManifestResourceStream("TELVAREN.WPF.Controls.Properties.beep2.wav");
            }
        }
    }
}
