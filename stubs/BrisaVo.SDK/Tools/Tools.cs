// Stands in for the board maker's SDK: its logger hook, file naming, CSV parser, version and
// extension methods.
using System;
using System.Linq;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Tools
{
    /// <summary>Where the SDK reports its errors (the application hands one to SdkServiceLocator.SetLogger).</summary>
    public interface ISdkLogger
    {
        void Error(Exception exception, string message);
        void Warning(Exception exception, string message);
        void Close();
    }

    public static class FileFormat
    {
        public const string MXS = ".mxs";

        /// <summary>The session file name for an id.</summary>
        public static string ToMxs(object id) => id + MXS;
    }
}

namespace BrisaVo.SDK.Tools.Csv
{
    public class CsvParser : ICsvParser
    {
    }
}

namespace BrisaVo.SDK.Configs
{
    public static class SdkConfig
    {
        public static string Version => typeof(SdkConfig).Assembly.GetName().Version.ToString();
    }
}

namespace BrisaVo.SDK.Extensions
{
    public static class SdkExtensions
    {
        /// <summary>True for errors of a device's port (their message is for the user).</summary>
        public static bool IsComPort(this Exception exception)
        {
            return exception is MexException mex && mex.ErrorCode == ErrorCode.DevicePort;
        }

        /// <summary>The sum of the frame's cells that the mask sets (in cells, not divided by Scale).</summary>
        public static double Sum(this IDataFrame frame, FrameMask mask)
        {
            var data = frame.GetArray();
            var cells = mask.GetArray();
            return data.Where((value, i) => cells[i]).Sum(value => (double) value);
        }
    }
}
