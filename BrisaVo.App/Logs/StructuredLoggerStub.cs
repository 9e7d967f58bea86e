/*
 * No-op IStructuredLogger that discards every message at all nesting levels. One shared instance,
 * handed out by Create, serves all callers.
 */
namespace BrisaVo.App.Logs
{
    public class StructuredLoggerStub : IStructuredLogger
    {
        private static readonly StructuredLoggerStub _instance = new StructuredLoggerStub();

        /// <summary>
        /// The private constructor leaves Create as the only way to obtain it.
        /// </summary>
        private StructuredLoggerStub()
        {
        }

        public void Log(string message)
        {
        }

        public void SubLog(string message)
        {
        }
        
        public void SubSubLog(string message)
        {
        }

        public static StructuredLoggerStub Create()
        {
            return _instance;
        }
    }
}
