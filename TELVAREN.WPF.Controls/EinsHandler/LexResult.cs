/*
 * Pairs an integer code with an Amazon Lex PostTextResponse, so both can be returned together.
 */
using Amazon.Lex.Model;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class LexResult
    {
       public LexResult(int code, PostTextResponse resp)
        {
            this.code = code;
            this.response = resp;
        }

        public int code { get; set; }
        public PostTextResponse response { get; set; }
    }
}
