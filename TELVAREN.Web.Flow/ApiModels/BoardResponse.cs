/*
 * Newtonsoft.Json shapes for board data: BoardModel binds one board's "board" and "_id" keys, and
 * each wrapper class reads the array stored under a "public" key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class BoardModel
    {
        [JsonProperty("board")]
        public string board;

        [JsonProperty("_id")]
        public string id;
    }

    public class ClassNamesResponse
    {
        [JsonProperty("public")]
        public List<String> classNamesResponse;
    }

    public class BoardModelResponse
    {
        [JsonProperty("public")]
        public List<BoardModel> boardModelResponse;
    }
}
