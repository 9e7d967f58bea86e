/*
 * Tests the application core: a dispatcher that hands acts to a small store, the dependency
 * container, the file logger with its SDK adapter, and the comparison and clamping helpers for
 * numbers. The nested Store is both reducer and middleware, so each batch it consumes leaves one
 * "code:StateId" entry in Seen. The first test checks those entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Extensions;
using BrisaVo.App.Logs;
using BrisaVo.App.Tools.Logs;
using Xunit;

namespace Golf.Tests
{
    /// <summary>011's dispatcher, container, logger and comparisons.</summary>
    public class AppCoreTests
    {
        [Fact]
        public async Task DispatchedActsGoThroughTheReducerThenTheMiddleware()
        {
            var store = new Store();
            var dispatcher = new SingleActDispatcher(store);

            dispatcher.Dispatch("add");
            dispatcher.Dispatch(new Act("other"));
            await dispatcher.DispatchAsync("add");

            // Traced: "add" raises StateId from 0 to 1, giving "add:1". "other" is not applicable,
            // so the state stays at 1 and gives "other:1". The second "add" gives "add:2".
            Assert.Equal(new[] { "add:1", "other:1", "add:2" }, store.Seen);
            // Reduce throws for "fail" before Execute runs, so no entry is added and the test
            // expects the exception to reach the caller.
            await Assert.ThrowsAsync<InvalidOperationException>(() => dispatcher.DispatchAsync("fail"));
        }

        [Fact]
        public void DiBuildsUnregisteredClassesAndHandsOutRegisteredInstances()
        {
            var clock = new Clock();
            Di.RegisterInstance<IClock>(clock);
            Di.Set<IWheel, Wheel>();

            var car = Di.Get<Car>();

            Assert.Same(clock, car.Clock);
            Assert.IsType<Wheel>(car.Wheel);
            Assert.NotSame(car.Engine, Di.Get<Car>().Engine);
            Assert.Throws<InvalidOperationException>(() => Di.Get<IUnregistered>());
        }

        [Fact]
        public void LoggerWritesItsFileAndSdkWarningsStayWarnings()
        {
            var path = Path.Combine(Repo.TempDir(), "application.log");
            var logger = new AppLogger(new FileLogAppender(path));
            var sdk = new AppSdkLogger(logger);

            logger.Log("started");
            sdk.Warning(new Exception("busy"), "port");
            sdk.Error(new Exception("bad"), "read");
            logger.Close();

            var text = File.ReadAllText(path);
            Assert.Contains("[Debug] started", text);
            // The expected levels show that a plain Log is written as Debug, and that an SDK
            // warning is written as Warning, not as Error.
            Assert.Contains("[Warning] port", text);
            Assert.Contains("[Error] read", text);
        }

        [Fact]
        public void EqualValuesAreEqualOrLessButNotLess()
        {
            Assert.True(1.0.IsEqualOrLess(1.0));
            Assert.True(0.5.IsEqualOrLess(1.0));
            Assert.False(1.5.IsEqualOrLess(1.0));
            // At equal values the check sits on the boundary: IsEqualOrLess accepts them and
            // IsLess rejects them.
            Assert.False(1.0.IsLess(1.0));
        }

        [Fact]
        public void IntsAreClampedIntoTheUShortRange()
        {
            // The values are clamped to 0..65535. -5 gives 0, and 70000 gives 65535.
            Assert.Equal(0, (-5).ToUShort());
            Assert.Equal(7, 7.ToUShort());
            Assert.Equal(65535, 70000.ToUShort());
        }

        class Act : IAct
        {
            public Act(string code) => Code = code;
            public string Code { get; }
        }

        class State : IState
        {
            public int StateId { get; set; }
        }

        /// <summary>The program's store in small: the reducer takes each act it applies to, then the middleware sees the batch and the state.</summary>
        class Store : IActConsumer, IReducer<State>, IStoreMiddleware<State>
        {
            /// <summary>
            /// The state lives across batches, so StateId keeps counting from one Consume to the
            /// next.
            /// </summary>
            State _state = new State();
            public readonly List<string> Seen = new List<string>();

            public void Consume(IList<IAct> acts)
            {
                // Only applicable acts change the state, but Execute below still receives the
                // whole batch.
                foreach (var act in acts.Where(IsApplicable))
                    _state = Reduce(_state, act);
                Execute(acts, _state);
            }

            public State GetInitial() => new State();
            public bool IsApplicable(IAct act) => act.Code != "other";
            public State Reduce(State old, IAct act) =>
                act.Code == "fail" ? throw new InvalidOperationException() : new State { StateId = old.StateId + 1 };
            /// <summary>
            /// Single throws unless the batch holds exactly one act.
            /// </summary>
            public void Execute(IList<IAct> acts, State state) => Seen.Add($"{acts.Single().Code}:{state.StateId}");
        }

        public interface IClock { }
        public interface IWheel { }
        public interface IUnregistered { }
        class Clock : IClock { }
        class Wheel : IWheel { }
        class Engine { }

        /// <summary>
        /// Car takes three kinds of parameter: an interface registered as an instance, an interface
        /// mapped to a class, and a concrete class registered as neither.
        /// </summary>
        class Car
        {
            public Car(IClock clock, IWheel wheel, Engine engine) => (Clock, Wheel, Engine) = (clock, wheel, engine);
            public IClock Clock { get; }
            public IWheel Wheel { get; }
            public Engine Engine { get; }
        }
    }
}
