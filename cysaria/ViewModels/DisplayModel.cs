/*
 * Single-flag model telling a bound view whether something is displayed.
 */
using System;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class DisplayModel
    {
        public Boolean IsDisplay { get; set; }
    }
}
