// Stand-in for the MimeMapping library: file name to MIME type through the framework's own table.
namespace MimeMapping
{
    public static class MimeUtility
    {
        public static string GetMimeMapping(string file)
        {
            return System.Web.MimeMapping.GetMimeMapping(file);
        }
    }
}
