using System;

namespace TELVAREN.WPF.Controls.Interfaces
{
    /// <summary>
    /// Release and Close are separate calls; listeners learn of closing through Closed.
    /// </summary>
    public interface IVideo
    {
        event EventHandler Closed;

        void Release();

        void Close();
    }
}
