/*
 * Saves a student's balance targets when the chart reports a change. Register subscribes the
 * handler to the balance-target-changed command on the app store, so it must run before any change
 * can be handled. The handler copies the act's targets onto the student in the current store
 * state, saves that student through the repository, then dispatches a redraw.
 */
using Golf.Bl.Apps.Stores;
using Golf.Bl.Acts;
using BrisaVo.App.Acts;
using Golf.Model;
using Golf.Repo.Students;
using BrisaVo.App.Acts.Store;

namespace Golf.Apps
{
    public class BalanceTargetController
    {
        private readonly IAppStore _appStore;
        private readonly IDispatcher _dispatcher;
        private readonly IStudentRepository _studentRepository;

        public BalanceTargetController(IAppStore store, IStudentRepository studentRepository)
        {
            _dispatcher = store.Dispatcher;
            _appStore = store;
            _studentRepository = studentRepository;
        }

        public void Register()
        {
            _appStore.SubscribeCommand(Act.CHART_BALANCE_TARGET_WERE_CHANGED, BalanceTargetWereChanged);
        }

        private void BalanceTargetWereChanged(IAct act)
        {
            // An explicit cast, so an act of any other type arriving under this key throws
            // InvalidCastException.
            var changedAct = (Acts.BalanceTargetsWereChangedAct)act;
            Student student = _appStore.GetState().Student;
            student.BalanceTargets = changedAct.BalanceTargets;
            _studentRepository.Save(student);
            _dispatcher.Dispatch(Act.REDRAW);
        }
    }
}
