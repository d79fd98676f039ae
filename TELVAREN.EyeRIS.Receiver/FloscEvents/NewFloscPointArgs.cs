/*
 * Event arguments holding a settable point list, kept as the same list passed in.
 */
using System;
using System.Collections.Generic;

namespace TELVAREN.EyeRIS.Receiver.FloscEvents
{
   public class NewFloscPointArgs:System.EventArgs
    {
        public IList<FloscPoint> FPoint { get; set; }

        public NewFloscPointArgs(IList<FloscPoint> p) : base()
        {
            FPoint = p;
        }
    }
}
