/*
 * Media kinds by which a parse of a directory can be filtered.
 */
namespace TELVAREN.LMS.Logic
{
    public enum FileType
    {
        Image,
        Video,
        All
    }
}
