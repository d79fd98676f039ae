/*
 * Plain data holders for node requests and replies: NodeContentPost wraps an EinsResultInfo for
 * posting, NodeResult pairs a NodeStatus code with a result, and NodeQuery carries uid, version
 * and keycode strings.
 */
namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class NodeStatus
    {
        public NodeStatus(int code)
        {
            this.code = code;
        }

        public int code { get; set; }
    }

    public class NodeResult
    {
        public NodeStatus status { get; set; }

        public EinsResultInfo result { get; set; }
    }

    public class NodeContentPost
    {
        public EinsResultInfo content { get; set; }
    }

    public class NodeQuery
    {
        public string uid { get; set; }

        public string version { get; set; }

        public string keycode { get; set; }
    }
    
}
