/*
 * Gives callers one entry point to three services: a Lex chat client, a node-content store read
 * and written through NodeHandler, and a cloud media search. Search is asynchronous. SearchMedia
 * starts CloudSearchHandler's background search, and its completion event is passed on through
 * CloudSearchDoneHandler. The Lex client has a lifecycle of its own. InitLexHandler must run
 * before PostLexMessage. FinishLexHandler disposes the client and drops the handler until
 * InitLexHandler creates a new one.
 */
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.WPF.Controls.SearchLogic;
using log4net;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class AskEinsFacade
    {
        private LexHandler lexHandle;
        private NodeHandler nodeHandle;
        private CloudSearchHandler cloudHandler;

        /// <summary>
        /// Raised with the same sender and arguments that CloudSearchHandler passes to
        /// CloudSearchDone.
        /// </summary>
        public event EinsBotResultEventHandler CloudSearchDoneHandler;        
        
        public AskEinsFacade()
        {
            lexHandle = new LexHandler();
            nodeHandle = new NodeHandler();
            cloudHandler = new CloudSearchHandler();
            // Subscribing here lets each completed search of this instance's handler reach
            // CloudSearchDoneHandler. A search that ends in an error raises no event, so
            // subscribers hear nothing for it.
            cloudHandler.BotResultEventHandler += CloudSearchDone;
        }

        public void InitLexHandler()
        {
            if (lexHandle == null)
                lexHandle = new LexHandler();
            lexHandle.InitLexClient();
        }

        public void FinishLexHandler()
        {
            if (lexHandle != null)
            {
                lexHandle.DisposeLexClient();
                lexHandle = null;
            }
        }

        /// <summary>
        /// Precondition: InitLexHandler has run since construction or since the last
        /// FinishLexHandler. After FinishLexHandler lexHandle is null, and before InitLexHandler
        /// the handler's client and request are not yet created.
        /// </summary>
        public LexResult PostLexMessage(string msg)
        {
            return lexHandle.PostLexMessage(msg);
        }

        public NodeResult GetNodeContent(NodeQuery query)
        {
            if (nodeHandle != null)
                return nodeHandle.GetNodeContent(query);         
            System.Console.WriteLine("NodeHandle is null");  
            return null;         
        }

        /// <summary>
        /// Needs no instance: each call builds a new NodeHandler and a query for the given pin with
        /// fixed uid and version values.
        /// </summary>
        public static NodeResult GetNodeContent(string pin)
        {
            NodeHandler handler = new NodeHandler();
            if (handler != null)
            {
                NodeQuery query = new NodeQuery();
                query.keycode = pin;
                query.uid = "EINSNOTE";
                query.version = "1.0";
                return handler.GetNodeContent(query);
            }
            System.Console.WriteLine("NodeHandle is null");
            return null;
        }

        public NodeStatus PostNodeContent(NodeContentPost post)
        {
            if (nodeHandle != null)
                return nodeHandle.PostNodeContent(post);
            System.Console.WriteLine("NodeHandle is null");
            return null;
        }

        public void SearchMedia(EinsContentTypes t, string keyword)
        {
            if (cloudHandler != null)
                cloudHandler.SearchMedia(t, keyword);
        }

        private void CloudSearchDone(object sender, EinsBotResultArgs args)
        {
            if (CloudSearchDoneHandler != null)
                CloudSearchDoneHandler(sender, args);
        }
    }
}
