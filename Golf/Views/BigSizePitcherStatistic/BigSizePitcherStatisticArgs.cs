/*
 * Wraps one ISession in a get/set property with no checks, so it can be passed as a single
 * argument object.
 */
using Golf.Model.Sessions;

namespace Golf.Views.BigSizePitcherStatistic
{
    public class BigSizePitcherStatisticArgs
    {
        private ISession session;

        public ISession Session
        {
            get
            {
                return this.session;
            }
            set
            {
                this.session = value;
            }
        }
    }
}
