// Stands in for the board maker's SDK: its exceptions and error codes.
using System;

namespace BrisaVo.SDK.Exceptions
{
    public enum ErrorCode
    {
        Unknown = 0,
        InvalidKey = 1001,
        SessionIncorrectRange = 2001,
        DevicePort = 3001,
        /// <summary>A file that cannot be read back (004 tells the user the session file is corrupted).</summary>
        CorruptedFile = 4001
    }

    /// <summary>Text meant for the user as it is.</summary>
    public class UserMessage
    {
        public UserMessage(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }

    public class MexException : Exception
    {
        public MexException(string message) : this(ErrorCode.Unknown, message)
        {
        }

        public MexException(UserMessage message) : this(ErrorCode.Unknown, message.Text)
        {
        }

        public MexException(ErrorCode errorCode, string message, Exception inner = null) : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        public ErrorCode ErrorCode { get; }
    }

    public class MexSerializationException : MexException
    {
        public MexSerializationException(string message) : base(ErrorCode.CorruptedFile, message)
        {
        }
    }

    /// <summary>An error whose message is meant for the user as it is.</summary>
    public class UserException : Exception
    {
        public UserException(string message) : base(message)
        {
        }
    }

    /// <summary>A device was used in a state that does not allow the call.</summary>
    public class ImproperDeviceStateException : MexException
    {
        public ImproperDeviceStateException(string message) : base(message)
        {
        }
    }
}
