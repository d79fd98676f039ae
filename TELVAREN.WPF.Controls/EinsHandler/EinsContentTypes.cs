/*
 * Content kinds; the lowercase names are aliases sharing the capitalised values.
 */
namespace TELVAREN.WPF.Controls.EinsHandler
{
    public enum EinsContentTypes
    {
        Image,
        Video,
        Text,
        image = Image,
        video = Video,
        text = Text
    }
}
