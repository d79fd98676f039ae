using System;
using System.Collections.Generic;
using Google.API.Search;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS
{
    /** <summary>
     * Helper class for image search from Google
     * </summary>
     */
    public class GoogleSearch
    {
        /**
         * <summary>
         * Requests the raw results from Google
         * </summary>
         */
        private static IList<IImageResult> SearchRawResult(string searchword, int results)
        {
            // A blank or whitespace search word skips the request and yields an empty list.
            if(!String.IsNullOrWhiteSpace(searchword))
            {
                GimageSearchClient client = new GimageSearchClient("");
                IList<IImageResult> imageresult = client.Search(searchword, results, "active", "", "", "", "", null);
                return imageresult;
            }
            else return new List<IImageResult>();
        }

      

        /**
         * <summary>
         * Transforms the raw results into a list of LMSFiles
         *
         * </summary>
         */
        private static IList<LMSFile> GetFiles(IList<IImageResult> rawresult, ILMSFactory factory)
        {
            // A null raw result passes through as null rather than becoming an empty list.
            if (rawresult == null) return null;
            IList<LMSFile> result = new List<LMSFile>();
            foreach (IImageResult resultentry in rawresult)
            {
                // One image per result, keeping its order: full-size URL, thumbnail URL, then
                // title.
                LMSFile file = factory.CreateImage( resultentry.Url, resultentry.TbImage.Url, resultentry.Title);
                result.Add(file);
            }
            return result;
        }

        /**
         * <summary>
         * Performs a search for online images on Google Images
         * </summary>
         */
        public static IList<LMSFile> Search(string searchword, int results, ILMSFactory factory)
        {
            // Callers may receive null as well as an empty list.
            IList<IImageResult> result = SearchRawResult(searchword, results);
            return GetFiles(result,factory);
        }



    }

 
}
