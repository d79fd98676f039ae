// Stand-in for SharpAvi (AVI encoder): does no real work; only the codec names and MP3 bit rates the settings read.
namespace SharpAvi
{
    public struct FourCC
    {
        private readonly string value;

        public FourCC(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value ?? string.Empty;
        }
    }

    public static class KnownFourCCs
    {
        public static class Codecs
        {
            public static readonly FourCC Xvid = new FourCC("XVID");
        }
    }
}

namespace SharpAvi.Codecs
{
    public static class Mp3AudioEncoderLame
    {
        public static readonly int[] SupportedBitRates = { 64, 96, 128, 160, 192, 320 };
    }
}

namespace SharpAvi.Output
{
    internal static class NoOutput
    {
    }
}
