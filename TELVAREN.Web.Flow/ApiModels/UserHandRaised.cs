/*
 * A raised-hand update for one user, keyed by welvitorID.
 */
using System;
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    [Serializable]
    public class UserHandRaised
    {
        [JsonProperty("welvitorID")] public string welvitorID;

        [JsonProperty("hasRaisedHand")] public bool hasRaisedHand;
    }
}
