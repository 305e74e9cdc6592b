/*
 * Tests the controller pipeline over one shared Data object, where Value arithmetic and Trace
 * letters show which steps ran and in what order. Small step classes each change Value or append a
 * marker, and some also set Success, EndType or callbacks. Flow lets each test choose its own
 * scopes. Audit checks the global singleton, and Enlist checks the ambient transaction. Each test
 * runs a controller and asserts on the returned data, success flag, end type and collected
 * exceptions.
 */
using System;
using System.Transactions;
using SyreRia.ESI.Business.Generic;
using SyreRia.ESI.Controller.Generic;
using SyreRia.ESI.Global.Generic;
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Repository.Generic;
using SyreRia.ESI.Return.Generic;
using Xunit;

namespace SyreRia.ESI.Tests
{
    public class Data
    {
        public int Value { get; set; }
        public string Trace { get; set; } = "";
    }

    public class AddOne : ESIBusinessBase<Data>
    {
        public AddOne() { }
        /// <summary>
        /// Lets the step run on its own with the given data, as in the single-step test, where
        /// Value 3 becomes 4.
        /// </summary>
        public AddOne(Data data) : base(data) { }

        protected override void OnExecute(IESIConfigurationBusiness<Data> esiConfiguration)
        {
            esiConfiguration.Data.Value += 1;
            esiConfiguration.Data.Trace += "b";
        }
    }

    public class TimesTwo : ESIRepositoryBase<Data>
    {
        protected override void OnExecute(IESIConfigurationRepository<Data> esiConfiguration)
        {
            esiConfiguration.Data.Value *= 2;
            esiConfiguration.Data.Trace += "r";
        }
    }

    /// <summary>Value 0 succeeds, 1 fails, 2 throws; each callback leaves its mark in Trace.</summary>
    public class Outcome : ESIBusinessBase<Data>
    {
        protected override void OnExecute(IESIConfigurationBusiness<Data> esiConfiguration)
        {
            // The callbacks are registered first so that OnException is already in place before
            // the throw below. The tests expect exactly one callback per run, giving Trace "S",
            // "F" or "X:boom".
            esiConfiguration.OnSuccess = end => esiConfiguration.Data.Trace += "S";
            esiConfiguration.OnFailure = end => esiConfiguration.Data.Trace += "F";
            esiConfiguration.OnException = e => esiConfiguration.Data.Trace += "X:" + e.Exception.Message;
            // Value 2 also gets Success true here, but the throw that follows decides its outcome:
            // the test expects the exception callback, not OnSuccess.
            esiConfiguration.Success = esiConfiguration.Data.Value != 1;
            if (esiConfiguration.Data.Value == 2)
                throw new InvalidOperationException("boom");
        }
    }

    public class EndScope : ESIBusinessBase<Data>
    {
        protected override void OnExecute(IESIConfigurationBusiness<Data> esiConfiguration)
        {
            esiConfiguration.Data.Trace += "E";
            // Ends only the current scope. With Value 0 the tests see "bEr": the AddOne after this
            // step is skipped, but the next scope's TimesTwo still runs.
            esiConfiguration.EndType = ESIEndType.Scope;
        }
    }

    public class RepositoryEndsScope : ESIRepositoryBase<Data>
    {
        protected override void OnExecute(IESIConfigurationRepository<Data> esiConfiguration)
        {
            esiConfiguration.Data.Trace += "R";
            // The tests expect neither this scope end nor Success false to survive the repository
            // step's return. A throw, however, still fails the run with EndType Execution.
            esiConfiguration.EndType = ESIEndType.Scope;
            esiConfiguration.Success = false;
            if (esiConfiguration.Data.Value == 2)
                throw new InvalidOperationException("store");
        }
    }

    public class RunController : ESIControllerBase<Data>
    {
        public RunController(Data data) : base(data) { }

        protected override void OnExecute(IESIConfigurationController<Data> esiConfiguration)
        {
            esiConfiguration.LoadScope(scope =>
            {
                scope.AddBusiness<AddOne>();
                scope.AddRepository<TimesTwo>();
            });
        }
    }

    /// <summary>A controller whose data and scopes each test gives; it loads the data in OnExecute.</summary>
    public class Flow : ESIControllerBase<Data>
    {
        private readonly Data _data;
        private readonly Action<IESIConfigurationController<Data>> _onExecute;

        public Flow(Data data, Action<IESIConfigurationController<Data>> onExecute)
        {
            _data = data;
            _onExecute = onExecute;
        }

        /// <summary>
        /// Loads the stored data on every Execute, then lets the test's delegate add scopes, so
        /// running the same Flow twice reuses this one Data instance.
        /// </summary>
        protected override void OnExecute(IESIConfigurationController<Data> esiConfiguration)
        {
            esiConfiguration.LoadData(_data);
            _onExecute(esiConfiguration);
        }
    }

    public class Child : ESIControllerBase<Data>
    {
        protected override void OnExecute(IESIConfigurationController<Data> esiConfiguration)
        {
            // The tests expect this data to be ignored when Child runs nested. Inside a Flow with
            // Value 1 the outcome is 4, and with its own Data of 7 it ends at 8, not 101.
            esiConfiguration.LoadData(new Data { Value = 100 });
            esiConfiguration.LoadScope(scope => scope.AddBusiness<AddOne>());
        }
    }

    public class Audit : ESIGlobalBase<Data, Audit>
    {
        public int Calls { get; private set; }

        /// <summary>
        /// Called as a global step with the repository view of the scope's data. Calls counts
        /// invocations on the shared Audit.Instance, and Trace gets "g" plus the current Value.
        /// </summary>
        public void Record(IESIConfigurationRepository<Data> esiConfiguration)
        {
            Calls++;
            esiConfiguration.Data.Trace += "g" + esiConfiguration.Data.Value;
        }
    }

    /// <summary>Records in Trace the isolation level it runs under and how its enlistment ended.</summary>
    public class Enlist : ESIBusinessBase<Data>, IEnlistmentNotification
    {
        private Data _data;

        public Enlist() { }
        public Enlist(Data data) : base(data) { }

        protected override void OnExecute(IESIConfigurationBusiness<Data> esiConfiguration)
        {
            // Keeps the data so that Commit and Rollback, which run later when the transaction
            // completes, can append to the same Trace.
            _data = esiConfiguration.Data;
            // Appending the enum adds its name, such as "ReadCommitted". This needs an ambient
            // transaction, which the tests supply through the ESITransactionScope attribute on the
            // step or on its controller.
            _data.Trace += Transaction.Current.IsolationLevel;
            // A volatile enlistment joins this transaction's outcome in memory. Prepare votes
            // prepared, so completion calls Commit, while the throw for Value 2 leads to Rollback
            // instead.
            Transaction.Current.EnlistVolatile(this, EnlistmentOptions.None);
            if (_data.Value == 2)
                throw new InvalidOperationException("boom");
        }

        public void Prepare(PreparingEnlistment preparingEnlistment) => preparingEnlistment.Prepared();
        public void Commit(Enlistment enlistment) { _data.Trace += ":commit"; enlistment.Done(); }
        public void Rollback(Enlistment enlistment) { _data.Trace += ":rollback"; enlistment.Done(); }
        public void InDoubt(Enlistment enlistment) => enlistment.Done();
    }

    [ESITransactionScope(IsolationLevel.ReadCommitted)]
    public class TransactedEnlist : Enlist
    {
        public TransactedEnlist(Data data) : base(data) { }
    }

    [ESITransactionScope(IsolationLevel.RepeatableRead)]
    public class TransactedFlow : Flow
    {
        /// <summary>
        /// Enlist itself carries no attribute, so the test expects it to run under this
        /// controller's RepeatableRead transaction.
        /// </summary>
        public TransactedFlow(Data data) : base(data, c => c.LoadScope(scope => scope.AddBusiness<Enlist>())) { }
    }

    public class ControllerTests
    {
        [Fact]
        public void Controller_runs_its_steps_in_order_over_shared_data()
        {
            var result = new RunController(new Data { Value = 3 }).Execute();

            // Value 3 goes through AddOne to 4 and TimesTwo to 8. Trace "br" confirms that the
            // business step ran before the repository step.
            Assert.Equal(8, result.Data.Value);
            Assert.Equal("br", result.Data.Trace);
            Assert.True(result.Success);
            Assert.Equal(ESIEndType.Default, result.EndType);
        }

        [Fact]
        public void Step_outcome_runs_one_callback_and_a_throw_is_collected()
        {
            ESIReturn<Data> Run(int value) =>
                new Flow(new Data { Value = value }, c => c.LoadScope(scope => scope.AddBusiness<Outcome>())).Execute();

            var succeeded = Run(0);
            Assert.Equal("S", succeeded.Data.Trace);
            Assert.True(succeeded.Success);

            var failed = Run(1);
            Assert.Equal("F", failed.Data.Trace);
            Assert.False(failed.Success);

            var thrown = Run(2);
            Assert.Equal("X:boom", thrown.Data.Trace);
            Assert.Equal(ESIEndType.Execution, thrown.EndType);
            var exception = Assert.Single(thrown.ListException);
            // Validate rethrows the collected exception itself, the same instance held in
            // ListException.
            Assert.Same(exception, Assert.Throws<InvalidOperationException>(() => thrown.Validate()));
        }

        [Fact]
        public void Scope_end_skips_the_rest_of_its_scope_and_a_throw_ends_the_run()
        {
            ESIReturn<Data> Run<TStep>(int value) where TStep : ESIBusinessBase<Data>, new() =>
                new Flow(new Data { Value = value }, c =>
                {
                    c.LoadScope(scope =>
                    {
                        scope.AddBusiness<AddOne>();
                        scope.AddBusiness<TStep>();
                        scope.AddBusiness<AddOne>();
                    });
                    c.LoadScope(scope => scope.AddRepository<TimesTwo>());
                }).Execute();

            var scoped = Run<EndScope>(0);
            Assert.Equal("bEr", scoped.Data.Trace);
            Assert.Equal(2, scoped.Data.Value);

            var thrown = Run<Outcome>(1);
            // Value 1 becomes 2 in AddOne, then Outcome sees 2 and throws. The second AddOne and
            // the TimesTwo scope never run, so Value stays 2 and Trace has no "r".
            Assert.Equal("bX:boom", thrown.Data.Trace);
            Assert.Equal(2, thrown.Data.Value);
        }

        [Fact]
        public void Global_steps_share_the_data_and_Finalise_drops_the_instance()
        {
            var audit = Audit.Instance;
            var result = new Flow(new Data { Value = 1 }, c => c.LoadScope(scope =>
            {
                // Loading new data from a global step replaces the shared data for later steps.
                // Value 1 plus 5 gives 6, which Audit records as "g6".
                scope.AddGlobal((IESIConfigurationBusiness<Data> b) => b.LoadData(new Data { Value = b.Data.Value + 5 }));
                scope.AddGlobal(Audit.Instance.Record);
            })).Execute();

            Assert.Equal("g6", result.Data.Trace);
            Assert.Equal(1, audit.Calls);
            Assert.Same(audit, Audit.Instance);
            // Finalise drops the singleton, so the next Instance access builds a new Audit;
            // otherwise Calls would keep accumulating on the same instance.
            Audit.Finalise();
            Assert.NotSame(audit, Audit.Instance);
        }

        [Fact]
        public void Nested_controllers_share_the_data_and_steps_with_their_own_data_give_only_their_outcome()
        {
            var nested = new Flow(new Data { Value = 1 }, c => c.LoadScope(scope =>
            {
                scope.AddController<Child>();
                scope.AddRepository<TimesTwo>();
            })).Execute();
            // Child's steps run on the parent's data: 1 becomes 2 in Child's AddOne, then 4 in
            // TimesTwo.
            Assert.Equal(4, nested.Data.Value);
            Assert.Equal("br", nested.Data.Trace);

            var forController = new Data { Value = 7 };
            var forBusiness = new Data { Value = 1 };
            var forRepository = new Data { Value = 5 };
            var own = new Flow(new Data { Value = 1 }, c => c.LoadScope(scope =>
            {
                scope.AddBusiness<AddOne>();
                scope.AddController<Child, Data>(forController);
                scope.AddRepository<TimesTwo, Data>(forRepository);
                scope.AddBusiness<Outcome, Data>(forBusiness);
            })).Execute();
            // Steps given their own data change only that object, so 7 becomes 8 and 5 becomes 10.
            // Outcome's failure with Value 1 still reaches own.Success, while own.Data sees only
            // the first AddOne.
            Assert.Equal(8, forController.Value);
            Assert.Equal(10, forRepository.Value);
            Assert.Equal("F", forBusiness.Trace);
            Assert.Equal(2, own.Data.Value);
            Assert.Equal("b", own.Data.Trace);
            Assert.False(own.Success);

            var onlyOwn = new Flow(new Data { Value = 3 }, c => c.LoadScope(scope => scope.AddBusiness<AddOne, Data>(new Data()))).Execute();
            // AddOne ran on the separate new Data, so the controller's Value 3 is unchanged.
            Assert.Equal(3, onlyOwn.Data.Value);
        }

        [Fact]
        public void Transaction_scopes_commit_on_success_and_roll_back_on_a_throw()
        {
            var committed = new TransactedEnlist(new Data()).Execute();
            Assert.Equal("ReadCommitted:commit", committed.Data.Trace);

            var data = new Data { Value = 2 };
            // Unlike a throw inside a plain Flow, which is collected, a throw under a transaction
            // attribute leaves Execute, and the enlistment rolls back.
            Assert.Throws<InvalidOperationException>(() => new TransactedEnlist(data).Execute());
            Assert.Equal("ReadCommitted:rollback", data.Trace);

            Assert.Equal("RepeatableRead:commit", new TransactedFlow(new Data()).Execute().Data.Trace);

            data = new Data { Value = 2 };
            Assert.Throws<InvalidOperationException>(() => new TransactedFlow(data).Execute());
            Assert.Equal("RepeatableRead:rollback", data.Trace);
        }

        [Fact]
        public void A_step_runs_alone_and_the_untyped_Execute_gives_the_typed_outcome()
        {
            Assert.Equal(4, new AddOne(new Data { Value = 3 }).Execute().Data.Value);

            IESIExecute controller = new Flow(new Data { Value = 1 }, c => c.LoadScope(scope => scope.AddBusiness<Outcome>()));
            // The untyped Execute gives a result that casts to ESIReturn<Data>, carrying the same
            // Trace and Success as a typed call.
            var result = (ESIReturn<Data>)controller.Execute();
            Assert.Equal("F", result.Data.Trace);
            Assert.False(result.Success);
        }

        [Fact]
        public void Repository_outcome_is_reset_on_return_and_failed_on_a_throw()
        {
            var reset = new Flow(new Data(), c => c.LoadScope(scope =>
            {
                scope.AddRepository<RepositoryEndsScope>();
                scope.AddGlobal((IESIConfigurationRepository<Data> r) => { r.Data.Trace += "G"; r.Success = false; });
                scope.AddBusiness<AddOne>();
            })).Execute();
            // RepositoryEndsScope set a scope end and Success false, and the global step also set
            // Success false. Yet AddOne still runs, and the run reports success with EndType
            // Default.
            Assert.Equal("RGb", reset.Data.Trace);
            Assert.True(reset.Success);
            Assert.Equal(ESIEndType.Default, reset.EndType);

            var thrown = new Flow(new Data { Value = 2 }, c => c.LoadScope(scope => scope.AddRepository<RepositoryEndsScope>())).Execute();
            Assert.False(thrown.Success);
            Assert.Equal(ESIEndType.Execution, thrown.EndType);
            Assert.IsType<InvalidOperationException>(Assert.Single(thrown.ListException));
        }

        [Fact]
        public void A_run_ended_by_exception_loads_no_further_scope()
        {
            var controller = new Flow(new Data { Value = 2 }, c => c.LoadScope(scope => scope.AddBusiness<Outcome>()));
            controller.Execute();
            var again = controller.Execute();

            // The first run ended by exception, so the second Execute loads no scope. Outcome does
            // not run again, and the shared Trace stays "X:boom" instead of gaining a second mark.
            Assert.Equal("X:boom", again.Data.Trace);
        }
    }
}
