/*
 * Reads unit name strings from the "public" array into a list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class UnitNamesResponse
    {
        [JsonProperty("public")]
        public List<String> unitNamesResponse;
    }
}
