/*
 * Shapes that JsonString fills and Newtonsoft.Json serializes. Their public field and property
 * names become the JSON keys as written.
 */
using System;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class JsonItemPost
    {
        public string url { get; set; }
        public string height { get; set; }
        public string width { get; set; }
    }

    public class JsonPostObject
    {
        public String item_name;
        public String item_id;
        public JsonTextPost[] item_text;
        public JsonItemPost[] item_videos;
        public JsonItemPost[] item_images;
    }

    public class JsonTextPost
    {
        public string text { get; set; }
    }
}
