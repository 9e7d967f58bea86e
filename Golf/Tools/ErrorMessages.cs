/*
 * Shared user-facing error texts for temp video file and device failures.
 */
namespace Golf.Tools
{
    public class ErrorMessages
    {
        public const string FailedMoveTempVideoFile = "Failed to copy or delete temp video file";
        public const string DeviceWasDisconnected   = "Device was disconnected.";
    }
}
