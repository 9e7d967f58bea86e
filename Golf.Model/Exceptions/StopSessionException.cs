/*
 * An exception whose message is always "Successful stop"; it derives from MexException.
 */
using BrisaVo.SDK.Exceptions;

namespace Golf.Model.Exceptions
{
    public class StopSessionException: MexException
    {
        public StopSessionException() : base("Successful stop")
        {
        }
    }
}
