/*
 * Maps JSON payloads onto public fields with Newtonsoft.Json attributes. ClassDetailsResponse
 * reads a "public" object holding a "classes" array of name, code and student-count entries.
 * TopicDetailResponse reads one board record from "group", and BoardDetailResponse reads a list of
 * them from "groups". All of these use BoardDetailModel for the board records.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class ClassDetailsResponse
    {
        [JsonProperty("public")]
        public ClassesModel classesModel;
    }

    public class ClassesModel
    {
        [JsonProperty("classes")]
        public List<ClassDetailsModel> listOfClassDetails;
    }

    public class ClassDetailsModel
    {

        [JsonProperty("name")]
        public string className;
        [JsonProperty("code")]
        public string classCode;
        [JsonProperty("studentCount")]
        public int studentCount;

    }

    public class TopicDetailResponse
    {
        [JsonProperty("group")]
        public BoardDetailModel topicResponse;
    }
    public class BoardDetailResponse
    {
        [JsonProperty("groups")]
        public List<BoardDetailModel> listOfGroups;
    }

    public class BoardDetailModel
    {
        /// <summary>
        /// The "_id" and "__v" keys keep their leading underscores on the wire, so only the
        /// attribute ties them to id and version.
        /// </summary>
        [JsonProperty("_id")]
        public string id;
        [JsonProperty("name")]
        public string boardName;
        [JsonProperty("type")]
        public string type;
        [JsonProperty("byUser")]
        public string byUser;
        [JsonProperty("__v")]
        public string version;
        [JsonProperty("isPublic")]
        public bool isPublic;

        /// <summary>
        /// isSelected has no JsonProperty, so Newtonsoft uses the field name itself as its key when
        /// this model is serialized.
        /// </summary>
        public bool isSelected;
    }
}
