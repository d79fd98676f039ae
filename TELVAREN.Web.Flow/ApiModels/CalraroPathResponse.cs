/*
 * Parses a path detail reply: the "group" object, plus "subGroups" and "topics" arrays whose items
 * share the CalraroPathDetailModel shape.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class CalraroPathDetailResponse
    {
        [JsonProperty("group")]
        public BoardDetailModel boardDetail;

        [JsonProperty("subGroups")]
        public List<CalraroPathDetailModel> listOfStandards;

        [JsonProperty("topics")]
        public List<CalraroPathDetailModel> listOfTopics;
    }

    public class CalraroPathDetailModel
    {
        [JsonProperty("_id")]
        public string id;

        [JsonProperty("name")]
        public string className;

        [JsonProperty("type")]
        public string type;

        [JsonProperty("parentGroup")]
        public string parentGroup;

        [JsonProperty("byUser")]
        public string byUser;

        /// <summary>
        /// "order" and "__v" are strings, so numeric JSON arrives as text, and sorting those
        /// strings puts "10" before "9" unless they are parsed first.
        /// </summary>
        [JsonProperty("order")]
        public string order;

        [JsonProperty("__v")]
        public string version;

        [JsonProperty("isPublic")]
        public Boolean isPublic;

        /// <summary>
        /// isSelected has no JsonProperty, yet as a public field Newtonsoft still reads and writes
        /// it under the key "isSelected"; when absent it stays false.
        /// </summary>
        public bool isSelected = false;
    }
}
