/*
 * Event data for a bot search request: the document type, and the keyword, which the constructor
 * takes as its subject parameter.
 */
using System;

namespace TELVAREN.WPF.Controls.EinsHandler
{
    public class BotSearchEventArgs : EventArgs
    {
        public string DocType { get; set; }        
        public string SearchKeyword { get; set; }
        public BotSearchEventArgs(string docType, string subject)
        {
            DocType = docType;            
            SearchKeyword = subject;
        }
    }
}
