/*
 * Makes the session a recording fills: the board's clone with a session store for its settings,
 * marked live (only shown) or calibration.
 */
using BrisaVo.App.Devices;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Api;
using Golf.Model.Sessions;

namespace Golf.Player
{
    public class SessionFactory
    {
        private readonly SessionStoreFactory _storeFactory;

        public SessionFactory(SessionStoreFactory storeFactory)
        {
            _storeFactory = storeFactory;
        }

        public ISession Create(IMexDevice device, IDeviceInfo deviceInfo, bool isLive, bool isCalibration)
        {
            return new Session(device, _storeFactory.Create(device, deviceInfo))
            {
                IsLive = isLive,
                IsCalibration = isCalibration
            };
        }
    }
}
