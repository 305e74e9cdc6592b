using SyreRia.ESI.Business.Generic;
using SyreRia.ESI.Controller.Generic;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Repository.Generic;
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

    public class RunController : ESIControllerBase<Data>
    {
        public RunController() { }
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

    public class ControllerTests
    {
        [Fact]
        public void Controller_runs_its_steps_in_order_over_shared_data()
        {
            var result = new RunController(new Data { Value = 3 }).Execute();

            Assert.Equal(8, result.Data.Value);
            Assert.Equal("br", result.Data.Trace);
            Assert.True(result.Success);
            Assert.Equal(ESIEndType.Default, result.EndType);
        }
    }
}
