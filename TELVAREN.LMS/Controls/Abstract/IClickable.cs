/*
 * Contract for controls that expose a Clicked event for others to subscribe to.
 */
using System;

namespace TELVAREN.LMS.Controls.Abstract {

    public interface IClickable {
        event EventHandler Clicked;
    }

}
