// Stand-in for AWSSDK.Lex (Amazon Lex cloud bot): does no real work, contacts no service;
// every PostText answers DialogState.Failed with "Bot not available".
using System;
using System.Collections.Generic;
using Amazon.Lex.Model;

namespace Amazon
{
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint();

        private RegionEndpoint()
        {
        }
    }
}

namespace Amazon.Lex
{
    public enum DialogState { ElicitIntent, ConfirmIntent, ElicitSlot, Fulfilled, ReadyForFulfillment, Failed }

    public class AmazonLexClient : IDisposable
    {
        /// <summary>
        /// The region is ignored here, whereas the real client uses it to choose the service
        /// endpoint.
        /// </summary>
        public AmazonLexClient(RegionEndpoint region)
        {
        }

        public PostTextResponse PostText(PostTextRequest request)
        {
            return new PostTextResponse
            {
                DialogState = DialogState.Failed,
                Message = "Bot not available",
                Slots = new Dictionary<string, string>()
            };
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.Lex.Model
{
    public class PostTextRequest
    {
        public string BotName { get; set; }
        public string BotAlias { get; set; }
        public string UserId { get; set; }
        public string InputText { get; set; }
    }

    public class PostTextResponse
    {
        public DialogState DialogState { get; set; }
        public string Message { get; set; }
        public Dictionary<string, string> Slots { get; set; }
    }
}
