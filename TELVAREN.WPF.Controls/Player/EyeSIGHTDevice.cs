/*
 * Pairs a video device with its DirectShow device entry and an index; ToString returns the video
 * device's name, so the pair displays by name.
 */
namespace TELVAREN.WPF.Controls.Player
{
using TELVAREN.VideoDev;
using System;
using WPFMediaKit.DirectShow.Interop;

public class EyeSIGHTDevice
{
    public VideoDevice Dev { get; set; }
    public DsDevice DsDev { get; set; }

    public int Index { get; set; }

    public EyeSIGHTDevice(int index, VideoDevice dev, DsDevice dsdev)
    {
        Dev = dev;
        DsDev = dsdev;
        Index = index;
    }

    public override string ToString()
    {
        return Dev.Name;
    }
}
}
