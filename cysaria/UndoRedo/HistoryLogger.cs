/*
 * Mirrors the add and remove commands of a local undo/redo history to peers through a send/receive
 * client, and replays commands received from peers on the local canvas. When the history raises
 * Done, each command, or each member of a CommandList, is turned into pieces on the canvas
 * dispatcher thread. The pieces are the type code, an element hash and, for adds, the element's
 * XAML. They are joined with "##;##" and sent. Incoming messages starting with "D:" are split on
 * the same delimiter and rebuilt into Add or Remove commands that run on the dispatcher. Two
 * dictionaries shared by both directions keep element identities agreed across peers, and helpers
 * also build and read an XML, base64-wrapped form of a single command.
 */
using ConferenceClient;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using TELVAREN.WPF.Controls.IO;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo
{
    public class HistoryLogger : IDisposable
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(HistoryLogger));

        private AbstractHistoryWorker History;
        private TELVAREN.QUATELOR.ScratchPad.Composition.ItemCanvas RootCanvas;
        /// <summary>
        /// Maps the hash that names an element on the wire to that element on this canvas. For
        /// local adds the key is the element's own hash, and for received adds it is the sender's
        /// hash. Entries are removed only when a Remove message arrives.
        /// </summary>
        private IDictionary<Int32, FrameworkElement> SharedHash;
        /// <summary>
        /// Maps the hash of an element built here from received XAML to the hash the sender used
        /// for it. Outgoing removes use it so that the peer's SharedHash lookup matches.
        /// </summary>
        private IDictionary<Int32, Int32> OwnHashMapping;
        private Int64 LastTimestamp;
        private ISendReceive Client;     

        /// <summary>
        /// The HistoryLogger provides an easy mechanism to transport a shared surface state to another location
        /// </summary>
        /// <param name="history">an input history worker which will be loggged</param>
        /// <param name="rootCanvas"></param>
        /// <param name="client"></param>
        public HistoryLogger(AbstractHistoryWorker history, TELVAREN.QUATELOR.ScratchPad.Composition.ItemCanvas rootCanvas, ISendReceive client)
        {
            // Neither history nor client may be null, because both are subscribed below. Sending
            // starts as soon as the history raises Done.
            History = history;
            RootCanvas = rootCanvas;
            SharedHash = new Dictionary<Int32, FrameworkElement>();
            OwnHashMapping = new Dictionary<Int32, Int32>();
            Client = client;
            Client.Update += new ConferenceClient.ConClient.UpdateEventHandler(Client_Update);
            History.Done += new EventHandler(History_Done);
        }

        /// <summary>
        /// Returns null for any command that is not an Add or a Remove, so ProcessCommand sends
        /// nothing for it. An Add whose element hashes to 42 gives [type code, "42", XAML]. A
        /// Remove gives only [type code, hash].
        /// </summary>
        private String[] CommandToString(TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand command)
        {
            IList<string> outList = new List<string>();
            if (command is TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand || command is TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.RemoveCommand)
            {
                // currently, only AddCommand and RemoveCommand are supported

                outList.Add(((int)command.Type).ToString());

                if (command is TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand)
                {
                    String hash = (command as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand).Element.GetHashCode().ToString();
                    outList.Add(hash);
                    // XamlWriter.Save reads the element's dependency properties, which WPF allows
                    // only on the element's dispatcher thread. This is why ProcessCommand runs
                    // this method through Dispatcher.Invoke.
                    outList.Add(XamlWriter.Save((command as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand).Element));                    
                    // Registering a local add lets a later Remove from a peer, carrying this same
                    // hash, find the element.
                    if (!SharedHash.ContainsKey(Int32.Parse(hash))) { SharedHash.Add(Int32.Parse(hash), (command as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand).Element); };
                }

                if (command is TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.RemoveCommand)
                {
                    String hash = (command as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.RemoveCommand).Element.GetHashCode().ToString();
                    // Example: a peer sent hash 111, and the element built here hashes to 222, so
                    // OwnHashMapping[222] is 111. Removing it locally sends "111", the id the peer
                    // knows.
                    if (OwnHashMapping.ContainsKey(Int32.Parse(hash))) { hash = OwnHashMapping[Int32.Parse(hash)].ToString(); }
                    outList.Add(hash);
                }

                return outList.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Expects the array produced by splitting a message on "##;##". Because the sender appends
        /// the delimiter after every piece, "T##;##42##;##" splits into ["T", "42", ""]. The
        /// trailing empty piece is ignored. The first piece is tested with Contains against the Add
        /// code's digits before the Remove code's.
        /// </summary>
        private INCommand ParseCommandArray(String[] singlecmds)
        {
            if (singlecmds.Length > 1)
            {
                if (singlecmds[0].Contains(((int)CommandTypes.Add).ToString()))
                {                    
                    if (singlecmds.Length > 2)
                    {
                        // An Add needs a third piece holding the XAML, which is parsed into the
                        // element that the new AddCommand places on RootCanvas.
                        Object content = RestrictedXamlReader.Parse(singlecmds[2]);
                        TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand cmd = new TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand((content as FrameworkElement), RootCanvas);
                        // The element is filed under the sender's hash so that a later Remove from
                        // the sender finds it. If that hash is already known, the earlier entry is
                        // kept.
                        if (!SharedHash.ContainsKey(Int32.Parse(singlecmds[1]))) { SharedHash.Add(Int32.Parse(singlecmds[1]), (content as FrameworkElement)); };
                        if (!OwnHashMapping.ContainsKey(content.GetHashCode())) { OwnHashMapping.Add(content.GetHashCode(), Int32.Parse(singlecmds[1])); }
                        return cmd;
                    }
                }
                else if (singlecmds[0].Contains(((int)CommandTypes.Remove).ToString()))
                {
                    // Int32.Parse throws on a non-numeric hash. A hash missing from SharedHash
                    // yields no command, so the message is dropped.
                    int hash = Int32.Parse(singlecmds[1]);
                    if (SharedHash.ContainsKey(hash))
                    {
                        FrameworkElement elem = SharedHash[hash];
                        TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.RemoveCommand cmd = new TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.RemoveCommand(RootCanvas, elem);
                        // Both entries are dropped, so a reused hash can later be registered
                        // again.
                        SharedHash.Remove(hash);
                        OwnHashMapping.Remove(elem.GetHashCode());
                        return cmd;
                    }
                }

            }
            // Null is returned for arrays shorter than two pieces, an Add without XAML, an
            // unmatched type code, or an unknown Remove hash.
            return null;
        }

        /// <summary>
        /// The finished command arrives as the sender. A CommandList is unpacked one level, so each
        /// of its members goes out as a separate message.
        /// </summary>
        void History_Done(object sender, EventArgs e)
        {
            if (sender is TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand)
            {
                TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand cmd = (sender as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand);
                if (cmd is TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.CommandList)
                {
                    foreach (TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand inp in (cmd as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.CommandList))
                    {
                        ProcessCommand(inp);
                    }
                }
                else
                {
                    ProcessCommand(cmd);
                }
            }
        }

        private void ProcessCommand(TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand cmd)
        {
            string[] con = null;
            // Invoke is synchronous, so con is filled before the string is built, whichever thread
            // raised Done.
            RootCanvas.Dispatcher.Invoke(new System.Action(() =>
            {
                con = CommandToString(cmd);
            }));
            string raw = "";
            // Example: [T, "42"] becomes "T##;##42##;##". When con is null, nothing is sent.
            foreach (string test in con ?? new string[0])
            {
                if (test != null)
                {
                    raw += test + "##;##";
                }
            }
            if (con != null)
            {
                Client.Send(raw);
            }
        }

        private void Client_Update(string strMessage)
        {
            // Only messages starting with "D:" are handled. The prefix is stripped before the rest
            // is split into command pieces.
            if (strMessage.StartsWith("D:"))
            {
                strMessage = strMessage.Substring(2);
                // BeginInvoke queues the work asynchronously, because WPF elements must be created
                // and added to the canvas on its dispatcher thread, not on the thread raising
                // Update.
                RootCanvas.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The pattern has no regex metacharacters, so it splits on the literal
                    // delimiter.
                    Regex reg = new Regex("##;##");
                    string[] cmd = reg.Split(strMessage);
                    INCommand ausf = ParseCommandArray(cmd);
                    if (ausf != null)
                    {
                        ausf.Execute();
                    }
                }));
            }
        }

        /// <summary>
        /// Builds a one-command XML document with cmdType, objHash and base64-encoded command code
        /// inside xaml. Add and Remove fill the hash and code with the same registration and
        /// translation as CommandToString. The other listed types keep hash "-1" and empty code,
        /// and any unlisted type throws.
        /// </summary>
        private String ParseToXml(TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand command)
        {
            string xmlheader = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            string xmlcmd = "";
            string xmlcmdEnd = "";
            string objCode = "";
            string hashCode = "-1";

            switch (command.Type)
            {
                case CommandTypes.Add:
                    hashCode = (command as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand).Element.GetHashCode().ToString();
                    if (!SharedHash.ContainsKey(Int32.Parse(hashCode))) { SharedHash.Add(Int32.Parse(hashCode), (command as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.AddCommand).Element); };
                    objCode = command.getCommandObjCodeString();
                    break;
                case CommandTypes.Remove:
                    hashCode = (command as TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.RemoveCommand).Element.GetHashCode().ToString();
                    if (OwnHashMapping.ContainsKey(Int32.Parse(hashCode))) { hashCode = OwnHashMapping[Int32.Parse(hashCode)].ToString(); }
                    objCode = command.getCommandObjCodeString();
                    break;
                case CommandTypes.ZPosition:
                case CommandTypes.Brush:
                case CommandTypes.Group:
                case CommandTypes.Ungroup:
                case CommandTypes.LineStyle:
                case CommandTypes.TexChange:
                case CommandTypes.Transform:
                case CommandTypes.AltTransform:
                case CommandTypes.List:
                case CommandTypes.Lock:
                case CommandTypes.Unlock:
                    break;
                default:
                    throw new Exception("no command");
            }
            xmlcmd += "<cmd>";
            xmlcmd += "<cmdType>";
            xmlcmd += ((int)command.Type).ToString();
            xmlcmd += "</cmdType>";
            xmlcmd += "<objHash>";
            xmlcmd += hashCode;
            xmlcmd += "</objHash><xaml>";
            xmlcmdEnd += "</xaml></cmd>";
            // Example: a Remove with hash 42 and empty code gives the header plus
            // "<cmd><cmdType>T</cmdType><objHash>42</objHash><xaml></xaml></cmd>", since base64 of
            // an empty string is empty.
            return xmlheader + xmlcmd + base64Encode(objCode) + xmlcmdEnd;
        }

        /// <summary>
        /// Reverses base64Encode: base64 text to bytes, then UTF-8 bytes to characters. Any
        /// failure, such as invalid base64, surfaces as a plain Exception whose text ends with the
        /// original message.
        /// </summary>
        private String base64Decode(String data)
        {
            try
            {
                System.Text.Decoder utf8Decode = System.Text.Encoding.UTF8.GetDecoder();

                byte[] todecode_byte = Convert.FromBase64String(data);
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                return new String(decoded_char);
            }
            catch (Exception e)
            {
                throw new Exception("Error in base64Decode" + e.Message);
            }
        }

        /// <summary>
        /// Encodes a string as Base64 from its UTF-8 bytes.
        /// <param name="data">the string to be encoded</param>
        /// <returns>base64 encoded string</returns>
        /// </summary>
        public String base64Encode(String data)
        {
            try
            {
                // A null argument makes GetBytes throw, and that error is rewrapped the same way.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
            }
            catch (Exception e)
            {
                throw new Exception("Error in base64Encode" + e.Message);
            }
        }

        /// <summary>
        /// Only the first parsed command, with its first objHash and first xaml entry, is used.
        /// First throws if either list is empty.
        /// </summary>
        private TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands.INCommand ParseFromXML(String xml)
        {
            ProxyCommand pc = ParseFromXMLtoProxyCommand(xml);
            return getINCommand(pc.objHash.First(), (CommandTypes)pc.CmdType, base64Decode(pc.xaml.First()));
        }

        /// <summary>
        /// Any value outside the listed CommandTypes throws.
        /// </summary>
        private INCommand getINCommand(Int32 objHashCode, CommandTypes type, string objCode)
        {
            INCommand cmd = null;
            switch (type)
            {
                case CommandTypes.Add:
                case CommandTypes.Remove:
                case CommandTypes.ZPosition:
                case CommandTypes.Brush:
                case CommandTypes.Group:
                case CommandTypes.Ungroup:
                case CommandTypes.LineStyle:
                case CommandTypes.TexChange:
                case CommandTypes.Transform:
                case CommandTypes.AltTransform:
                case CommandTypes.List:
                case CommandTypes.Lock:
                case CommandTypes.Unlock:
                    break;
                default:
                    throw new Exception("no command");
            }
            return cmd;
        }

        /// <summary>
        /// Streams through the XML, remembering the name of the last opened element. Each text node
        /// is routed by that name. A fresh ProxyCommand starts at each &lt;cmd&gt; and is collected
        /// at its &lt;/cmd&gt;.
        /// </summary>
        private ProxyCommand ParseFromXMLtoProxyCommand(String xml)
        {
            ProxyCommand currCmd = new ProxyCommand();
            IList<ProxyCommand> cmds = new List<ProxyCommand>();
            XmlTextReader cmdReader = new XmlTextReader(new StringReader(xml));
            // With no resolver, external resources referenced by the document are not fetched.
            cmdReader.XmlResolver = null;
            String currCmdElement = "";

            while (cmdReader.Read())
            {

                switch (cmdReader.NodeType)
                {
                    case XmlNodeType.Element:

                        currCmdElement = cmdReader.Name;
                        if (currCmdElement.Equals("cmd"))
                        {
                            currCmd = new ProxyCommand();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (cmdReader.Name.Equals("cmd"))
                        {
                            cmds.Add(currCmd);
                        }
                        break;
                    case XmlNodeType.Text:
                        if (currCmdElement.Equals("cmdType"))
                        {
                            // ReadContentAs* throws if the text is not an integer and moves the
                            // reader past the text node.
                            currCmd.CmdType = cmdReader.ReadContentAsInt();
                        }
                        if (currCmdElement.Equals("objHash"))
                        {
                            currCmd.AddObjHash(cmdReader.ReadContentAsInt());
                        }
                        if (currCmdElement.Equals("timeStmp"))
                        {
                            // ParseToXml writes no timeStmp element, so documents it produces
                            // leave this at -1.
                            currCmd.timeStmp = cmdReader.ReadContentAsInt();
                        }
                        if (currCmdElement.Equals("xaml"))
                        {
                            currCmd.AddXaml(cmdReader.ReadContentAsString());
                        }
                        break;
                    default:
                        break;
                }
            }
            // Only the first complete <cmd> is returned. First throws if the input has none.
            return (cmds.First());
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The client is cast to IDisposable, so a client type that does not implement it
            // throws InvalidCastException here.
            if (Client != null) { ((IDisposable)Client).Dispose(); }
        }
        #endregion

        /// <summary>
        /// Holds one parsed &lt;cmd&gt;. A value of -1 marks a number that was absent. The lists
        /// accept repeated objHash and xaml elements.
        /// </summary>
        private class ProxyCommand
        {
            public ProxyCommand()
            {
                this.CmdType = -1;
                this.objHash = new List<int>();
                this.timeStmp = -1;
                this.xaml = new List<String>();
            }
            public Int32 CmdType { get; set; }
            public IList<Int32> objHash { get; set; }
            public Int32 timeStmp { get; set; }
            public IList<String> xaml { get; set; }
            public void AddObjHash(Int32 hash)
            {
                this.objHash.Add(hash);
            }
            public void AddXaml(String xaml)
            {
                this.xaml.Add(xaml);
            }
            /// <summary>
            /// Builds a multi-line summary, with ", " after every hash and XAML entry, including
            /// the last.
            /// </summary>
            public override string ToString()
            {
                String str = "Type: " + this.CmdType.ToString() + " \n obj: ";
                foreach (Int32 i in this.objHash)
                {
                    str += i.ToString() + ", ";
                }
                str += " \n time: " + this.timeStmp.ToString() + " \n xaml: ";
                foreach (String s in this.xaml)
                {
                    str += s + ", ";
                }
                return str;
            }
        }
    }
}
