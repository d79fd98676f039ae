/*
 * One user's connection update, keyed by welvitorID, with flags for connecting and for a raised
 * hand.
 */
using System;
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    [Serializable]
    public class UserConnecting
    {
      [JsonProperty("welvitorID")]public string welvitorID;
      [JsonProperty("isConnecting")] public bool isConnecting;
      [JsonProperty("hasRaisedHand")] public bool hasRaisedHand;

    }
}
