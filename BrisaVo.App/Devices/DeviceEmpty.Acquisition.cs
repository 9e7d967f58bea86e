/*
 * The acquisition half of the placeholder device: connecting, starting and stopping do nothing,
 * and it has no frames.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Devices
{
    public partial class DeviceEmpty
    {
        public void Connect()
        {
        }

        public int start() => 0;

        public void Stop()
        {
        }

        public IDataFrame[] GetAll() => new IDataFrame[0];

        public IDataFrame getLast() => null;
    }
}
