/*
 * Lists file and content formats from Image through XAMLZipFormat, then adds aliases, including
 * lowercase spellings, that reuse a base member's value.
 */
namespace TELVAREN.Utils.IO
{
    public enum FileTypes { Image, ENB, TELVAREN, KWB, CNP, PDF, Video, Flash, All, PPT, DOC, XLS, WMV, MP4, HTML, CN3D, Sound, Unity3D, ECLS,
        PNG, AVI, XAML, SVG, XML, Photobooth, Template, Image_UTF8String, ImageStringFormat, XAMLFormat, XAMLZipFormat,
        /// <summary>
        /// Each alias takes its target's integer value, so Word, Docx and DOCX all equal DOC, and
        /// switching on any of them reaches the same case.
        /// </summary>
        IMAGE = Image, KBackground = Image, VIDEO = Video,
        Hyperic = TELVAREN, XAML_BOARD = TELVAREN, telvaren = TELVAREN,
        IM = ENB, Complex = ENB, EnableEVO = ENB, TELVAREN_ONLINE_BOARD = ENB, im = ENB,
        KlassWorks = KWB, Welvitor = KWB, kwb = KWB,
        Pdf = PDF, pdf = PDF,
        PowerPoint = PPT, Powerpoint = PPT, PPTX = PPT,
        Word = DOC, Docx = DOC, DOCX = DOC,
        Excel = XLS, XLSX = XLS,
        Html = HTML, Swf = Flash, Composites = CNP, Unity3d = Unity3D,
        Ecls = ECLS, MAP = ECLS,
        Supported = All, all = All, Audio = Sound,
        png = PNG, avi = AVI, mp4 = MP4, wmv = WMV };
}
