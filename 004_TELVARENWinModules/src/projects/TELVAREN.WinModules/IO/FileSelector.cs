namespace TELVAREN.Utils.IO
{
    public enum FileTypes { Image, ENB, TELVAREN, KWB, CNP, PDF, Video, Flash, All, PPT, DOC, XLS, WMV, MP4, HTML, CN3D, Sound, Unity3D, ECLS };
}
