/*
 * Copies a LiveRoomModel through a JSON round trip.
 */
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public static class LiveRoomModelExtensions
    {
        public static LiveRoomModel DeepClone(this LiveRoomModel room)
        {
            return JsonConvert.DeserializeObject<LiveRoomModel>(JsonConvert.SerializeObject(room));
        }
    }
}
