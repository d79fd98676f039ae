/*
 * Declares what every scratch-pad element must expose: identity and group strings, bounds, type,
 * client name, timestamp, editability and a JSON form.
 */
using TELVAREN.WPF.Controls.Composition;
using System;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    public interface IBaseElement
    {
        string Identity();
        string GroupIdentity();
        Rect Bounds();
        string Type();
        string ClientName();
        string TimeStamp();
        bool IsEditable();
        string ToJson();
    }
}
