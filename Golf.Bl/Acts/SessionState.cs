using Golf.Model.Sessions;
using _Acts_ = BrisaVo.App.Acts;

namespace Golf.Bl.Acts
{
    public struct SessionState : _Acts_.Store.IState
    {
        //  each session property can contain a reference
        //  but must be immutable (write only inside Reducer)
        public ISession Session { get; set; }

        public bool IsSessionCalibrated { get; set; }

        public bool IsSessionInterpolated { get; set; }

        public bool IsDrawGrid { get; set; }
        public bool IsDrawPressureNumber { get; set; }
        public bool IsDrawCenterOfGravity { get; set; }
        public bool IsQuadrantVisible { get; set; }

        public bool IsPresent { get; set; }

        public int StateId { get; set; }
    }
}
