/*
 * An exception whose message text is looked up from a message id through LT.LTVAR when it is
 * constructed. MessageForTrace puts the id in front of that text for the log.
 */
using System;

namespace RAMinator
{
    public class UserErrorException : Exception
    {
        private string MessageText = string.Empty;
        private string MessageId = string.Empty;

        public UserErrorException(string msgId)
        {
            MessageId = msgId;
            MessageText = LT.LTVAR(msgId);
        }

        public override string Message
        {
            get
            {
                return MessageText;
            }
        }

        public string MessageForTrace
        {
            get
            {
                // Id "X" with text "T" gives "X: T".
                return MessageId + ": " + MessageText;
            }
        }
    }

}
