// Stand-in for the TELVAREN.VideoDev camera library: no UVC camera is available, none is listed.
using System;
using TELVAREN.VideoDev.Enums;

namespace TELVAREN.VideoDev.Enums
{
    public enum ColorSpace { BGR }

    public enum PropertyValue { Brightness, Contrast }

    public enum PropertyType { Min, Max, Value }
}

namespace TELVAREN.VideoDev
{
    public enum ValueType { Value }

    public enum DeviceModel { EyeRis }

    public static class VideoSource
    {
        public static DeviceModel Model { get; set; }
    }

    public class DeviceExplorer
    {
        public VideoDevice[] EnumerateAllDevices()
        {
            return new VideoDevice[0];
        }

        public VideoDevice GetByNameAndPathContains(string name, string path)
        {
            return null;
        }
    }

    public class VideoDevice
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public object GetNativeDevice()
        {
            return null;
        }

        public int GetPropertyValue(PropertyValue property, PropertyType type)
        {
            return 0;
        }

        public void SetPropertyValue(PropertyValue property, int value, ValueType valueType = ValueType.Value)
        {
        }
    }

    public class UvcVideoSource : IDisposable
    {
        public UvcVideoSource(VideoDevice device, ColorSpace colorSpace, bool hd)
        {
            throw new NotSupportedException("Camera not available");
        }

        public int GetWidth() { return 0; }
        public int GetHeight() { return 0; }
        public void Start() { }
        public bool IsNewFrame() { return false; }
        public IntPtr GetImage() { return IntPtr.Zero; }
        public void Dispose() { }
    }
}
