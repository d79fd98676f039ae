using System;
using NAudio.Wave;
using SharpAvi;

namespace TELVAREN.QUATELOR.ScratchPad.IO
{
    /// <summary>
    /// Screen recorder writing an AVI file. The encoding engine is not part of this build:
    /// creating a recorder reports that recording is not supported.
    /// </summary>
    public class Recorder : IDisposable
    {
        /// <summary>
        /// Always throws NotSupportedException, so no instance is ever created and callers must
        /// handle the exception.
        /// </summary>
        public Recorder(string fileName, FourCC codec, int quality, SupportedWaveFormat audioWaveFormat, bool encodeAudio, int audioBitRate)
        {
            throw new NotSupportedException("Screen recording engine not available");
        }

        public void Dispose()
        {
        }
    }
}
