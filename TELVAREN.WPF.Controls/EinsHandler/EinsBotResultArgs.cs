/*
 * Carries one EinsResultInfo as event data so handlers can read the collected image, video and
 * text results.
 */
using Amazon.Lex.Model;
using System;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class EinsBotResultArgs : EventArgs
    {
        public EinsResultInfo einsResultInfo { get; set; }

        public EinsBotResultArgs(EinsResultInfo einsInfo)
        {
            einsResultInfo = einsInfo;
        }
    }
}
