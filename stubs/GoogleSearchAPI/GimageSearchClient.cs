// Stand-in for GoogleSearchAPI (Google image search, a retired cloud service): contacts no service; a search finds nothing.
using System.Collections.Generic;

namespace Google.API.Search
{
    public interface ITbImage
    {
        string Url { get; }
        int Width { get; }
        int Height { get; }
    }

    public interface IImageResult
    {
        string Url { get; }
        string Title { get; }
        string Content { get; }
        string ImageId { get; }
        string OriginalContextUrl { get; }
        string VisibleUrl { get; }
        int Width { get; }
        int Height { get; }
        ITbImage TbImage { get; }
    }

    public class GimageSearchClient
    {
        public GimageSearchClient(string referrer)
        {
        }

        public IList<IImageResult> Search(string keyword, int count)
        {
            return new List<IImageResult>();
        }

        public IList<IImageResult> Search(string keyword, int count, string safeLevel, string imageSize,
            string colorization, string imageColor, string fileType, string site)
        {
            return new List<IImageResult>();
        }
    }
}
