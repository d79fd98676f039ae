/*
 * Collects image, video and text results in three separate lists and turns them into one JSON
 * string. Callers add entries through InsertResultInfo or the set methods, which both append.
 * JsonString then copies each list into a JsonPostObject and serializes it with Newtonsoft.Json,
 * using GetRandomString when no id is set. The nested result classes convert width and height
 * strings to integers when they are built, and they share the IResultInfo interface.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    /*
     * This class is an exposed wrapper for the data structure used within ReachBot for passing data between
     * various modules. It holds lists of image, video and text results and can serialize them to JSON.
     * 
     */
    public class EinsResultInfo
    {
        /// <summary>
        /// Shared logger; only JsonString's catch block writes to it, at debug level.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(EinsResultInfo));

        /// <summary>
        /// When these are null, JsonString uses a fixed default name and a random five-character
        /// id.
        /// </summary>
        public string name { get; set; }
        public string id { get; set; }

        /// <summary>
        /// Created once in the constructor and never replaced, so they are never null. Clear
        /// empties them in place, and callers holding a list from a get method see later changes.
        /// </summary>
        private List<ImageResultInfo> listImageInfo;
        private List<VideoResultInfo> listVideoInfo;
        private List<TextResultInfo> listTextInfo;

        public EinsResultInfo()
        {
            listImageInfo = new List<ImageResultInfo>();
            listVideoInfo = new List<VideoResultInfo>();
            listTextInfo = new List<TextResultInfo>();
        }

        public void Clear()
        {
            listImageInfo.Clear();
            listVideoInfo.Clear();
            listTextInfo.Clear();
        }

        /// <summary>
        /// Picks the list by content type. Width, height and thumbnailUrl are ignored for text, and
        /// thumbnailUrl is ignored for images. Width and height must be integer strings or null
        /// (null becomes 0); otherwise Convert.ToInt32 throws FormatException here. Any other enum
        /// value adds nothing.
        /// </summary>
        public void InsertResultInfo(EinsContentTypes cType, String input, String width, String height, String thumbnailUrl)
        {
            switch(cType)
            {
                case EinsContentTypes.Image:
                    listImageInfo.Add(new ImageResultInfo(input, width, height));
                    break;
                case EinsContentTypes.Video:
                    listVideoInfo.Add(new VideoResultInfo(input, width, height, thumbnailUrl));
                    break;
                case EinsContentTypes.Text:
                    listTextInfo.Add(new TextResultInfo(input));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<ImageResultInfo> getImageResult()
        {
            return listImageInfo;
        }

        /// <summary>
        /// Appends to the existing entries rather than replacing them, and a null argument changes
        /// nothing. Passing the same list twice adds its items twice.
        /// </summary>
        public void setImageResult(List<ImageResultInfo> listImg)
        {
            if (listImg != null)
            {
                listImageInfo.AddRange(listImg);
            }
        }

        public List<VideoResultInfo> getVideoResult()
        {
            return listVideoInfo;
        }

        public void setVideoResult(List<VideoResultInfo> listVid)
        {
            if (listVid != null)
            {
                listVideoInfo.AddRange(listVid);
            }
        }

        public List<TextResultInfo> getTextResult()
        {
            return listTextInfo;
        }

        public void setTextResult(List<TextResultInfo> listTxt)
        {
            if (listTxt != null)
            {
                listTextInfo.AddRange(listTxt);
            }
        }

        public string JsonString()
        {
            try
            {
                JsonPostObject ob = new JsonPostObject();

                ob.item_name = name == null ? "testenb" : name;
                // The generated id is not stored back into id, so two calls on an object without
                // an id give different item_id values.
                ob.item_id = id == null ? GeneratePinString() : id;

                if (listImageInfo != null)
                {
                    // Arrays are sized from the list counts, so empty lists give empty JSON arrays
                    // rather than null.
                    ob.item_images = new JsonItemPost[listImageInfo.Count];

                    int i = 0;
                    foreach (ImageResultInfo imgInfo in listImageInfo)
                    {
                        ob.item_images[i] = new JsonItemPost();
                        ob.item_images[i].url = imgInfo.getUrl();
                        // Integers go back out as strings; for example, width 640 becomes "640".
                        ob.item_images[i].width = imgInfo.getWidth().ToString();
                        ob.item_images[i].height = imgInfo.getHeight().ToString();

                        i++;
                    }
                }

                if (listVideoInfo != null)
                {
                    ob.item_videos = new JsonItemPost[listVideoInfo.Count];

                    int vidCnt = 0;
                    foreach (VideoResultInfo vidInfo in listVideoInfo)
                    {
                        ob.item_videos[vidCnt] = new JsonItemPost();
                        // Only url, width and height are copied, so the video's ThumbnailUrl does
                        // not appear in the JSON.
                        ob.item_videos[vidCnt].url = vidInfo.getUrl();
                        ob.item_videos[vidCnt].width = vidInfo.getWidth().ToString();
                        ob.item_videos[vidCnt].height = vidInfo.getHeight().ToString();
                        vidCnt++;
                    }
                }

                if (listTextInfo != null)
                {
                    ob.item_text = new JsonTextPost[listTextInfo.Count];

                    int txtCnt = 0;
                    foreach (TextResultInfo txtInfo in listTextInfo)
                    {
                        ob.item_text[txtCnt] = new JsonTextPost();
                        ob.item_text[txtCnt].text = txtInfo.getText();

                        txtCnt++;
                    }
                }

                // Parse to JSON String
                string jsonStr = JsonConvert.SerializeObject(ob);
                return jsonStr;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported to the caller as a null return instead of an
                // exception.
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);

                return null;
            }
        }

        /*
         * Nested class for Result Types
         */
        public class ImageResultInfo : IResultInfo
        {
            private string imgUrl;
            private int imgWidth;
            private int imgHeight;

            public ImageResultInfo(string url, string width, string height)
            {
                imgUrl = url;
                imgWidth = Convert.ToInt32(width);
                imgHeight = Convert.ToInt32(height);
            }

            public string getUrl()
            {
                return imgUrl;
            }

            /// <summary>
            /// An image uses its own URL as its thumbnail.
            /// </summary>
            public string ThumbnailUrl
            {
                get { return imgUrl; }
            }

            public EinsContentTypes ContentType
            {
                get { return EinsContentTypes.Image; }
            }

            public int getWidth()
            {
                return imgWidth;
            }

            public int getHeight()
            {
                return imgHeight;
            }
        }

        public class VideoResultInfo : IResultInfo
        {
            private string vidUrl;
            private int vidWidth;
            private int vidHeight;

            /// <summary>
            /// The thumbnail URL is stored as given, with no check, and it may be null.
            /// </summary>
            public VideoResultInfo(string url, string width, string height, string thumbnailUrl)
            {
                vidUrl = url;
                vidWidth = Convert.ToInt32(width);
                vidHeight = Convert.ToInt32(height);
                ThumbnailUrl = thumbnailUrl;
            }

            public string ThumbnailUrl { get; private set; }

            public string getUrl()
            {
                return vidUrl;
            }

            public EinsContentTypes ContentType
            {
                get { return EinsContentTypes.Video; }
            }

            public int getWidth()
            {
                return vidWidth;
            }

            public int getHeight()
            {
                return vidHeight;
            }
        }

        public class TextResultInfo : IResultInfo
        {
            private string textStr;

            public TextResultInfo(string text)
            {
                textStr = text;
            }

            public string getText()
            {
                return textStr;
            }

            public string ThumbnailUrl
            {
                // Text has no thumbnail or size, so it reports null here and 0 for width and
                // height.
                get { return null; }
            }

            public EinsContentTypes ContentType
            {
                get { return EinsContentTypes.Text; }
            }

            public int getHeight()
            {
                return 0;
            }

            public int getWidth()
            {
                return 0;
            }
        }


        /// <summary>
        /// Draws five characters from the 36 lowercase letters and digits.
        /// </summary>
        public static string GeneratePinString()
        {
            return GetRandomString(5, "abcdefghijklmnopqrstuvwxyz0123456789");
        }

        /// <summary>
        /// Fills eight random bytes per output character from the cryptographic generator, reads
        /// each block as an unsigned 64-bit value, and uses its remainder by the symbol count as
        /// the index. For length 5 this draws 40 bytes, and a block worth 37 with 36 symbols picks
        /// index 1, 'b'. Duplicates in characterSet are removed first, so each symbol appears once.
        /// An empty set divides by zero and throws, and length 0 returns an empty string.
        /// </summary>
        public static string GetRandomString(int length, IEnumerable<char> characterSet)
        {
            var characterArray = characterSet.Distinct().ToArray();

            var bytes = new byte[length * 8];
            new RNGCryptoServiceProvider().GetBytes(bytes);

            var result = new char[length];
            for (int i = 0; i < length; i++)
            {
                ulong value = BitConverter.ToUInt64(bytes, i * 8);
                result[i] = characterArray[value % (uint)characterArray.Length];
            }

            return new string(result);
        }

        /// <summary>
        /// The three nested result types share this read-only surface, so callers can handle them
        /// without knowing the concrete type.
        /// </summary>
        public interface IResultInfo
        {
            int getWidth();
            int getHeight();
            string ThumbnailUrl { get; }
            EinsContentTypes ContentType { get; }
        }
    }
}
