/*
 * Wraps a synchronous Amazon Lex text client. InitLexClient creates the client in the US East 1
 * region and one reusable PostTextRequest. PostLexMessage sends text through them, and
 * DisposeLexClient releases the client.
 */
using Amazon.Lex;
using Amazon.Lex.Model;
using log4net;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class LexHandler
    {
        private AmazonLexClient lexClient = null;
        private PostTextRequest textRequest = null;

        public LexHandler()
        {
            
        }

        public void InitLexClient()
        {
            lexClient = new AmazonLexClient(Amazon.RegionEndpoint.USEast1);
            textRequest = new PostTextRequest();
            textRequest.BotName = "<LEX_BOT_NAME>";
            textRequest.BotAlias = "<LEX_BOT_ALIAS>";
            textRequest.UserId = "botDemoUser";
        }

        public void DisposeLexClient()
        {
            if (textRequest != null)
                textRequest.UserId = "";
            if (lexClient != null)
                lexClient.Dispose();
        }

        /// <summary>
        /// Needs InitLexClient first. The same request object is reused for every message, with
        /// only its InputText changing.
        /// </summary>
        public LexResult PostLexMessage(string msg)
        {
            textRequest.InputText = msg;
            PostTextResponse response = lexClient.PostText(textRequest);
            return new LexResult(0, response);                    
        }        
    }
}
