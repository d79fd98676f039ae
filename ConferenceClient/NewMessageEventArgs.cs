/*
 * Carries a user name and message text as event data, with the properties private, so they are
 * read through getUser and getMessage.
 */
using System;
namespace ConferenceClient
{
    public class NewMessageEventArgs: EventArgs
    {
        string Message { get; set;}
        string User { get; set;}

        public NewMessageEventArgs(string user, string message)
        {
            User = user;
            Message = message;
        }
        public string getMessage()
        {
            return Message;
        }
        public string getUser()
        {
            return User;
        }
    }

}
