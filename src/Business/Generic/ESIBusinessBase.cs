/*
 * Runs a business step: OnExecute builds a business configuration over the shared parameter, lets
 * the subclass configure it, then fires the success or failure callback. In every case the
 * configuration's end type and success flag are copied back to the parameter before the using
 * block disposes the configuration.
 */
using SyreRia.ESI.Configuration.Generic;
using SyreRia.ESI.Execute.Generic;
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Parameter.Generic;
using System;

namespace SyreRia.ESI.Business.Generic
{
    public abstract class ESIBusinessBase<TData> : ESIExecuteBase<TData>
    {
        protected ESIBusinessBase()
            : base()
        {
        }

        protected ESIBusinessBase(TData data)
            : base(data)
        {
        }

        internal override void OnExecute()
        {
            using (var esiConfiguration = new ESIConfigurationBusiness<TData>(ESIParameter))
            {
                try
                {
                    OnExecute(esiConfiguration);
                    esiConfiguration.Execute();
                }
                catch (Exception ex)
                {
                    // A throw marks the end as Execution and hands the configuration, now holding
                    // the exception, to the OnException callback before the exception is rethrown.
                    esiConfiguration.Exception = ex;
                    esiConfiguration.EndType = ESIEndType.Execution;
                    esiConfiguration.OnException?.Invoke(esiConfiguration);
                    throw;
                }
                finally
                {
                    // This copy must run inside the using block, because Dispose resets Success to
                    // true.
                    ESIParameter.EndType = esiConfiguration.EndType;
                    ESIParameter.Success = esiConfiguration.Success;
                }
            }
        }

        protected abstract void OnExecute(IESIConfigurationBusiness<TData> esiConfiguration);

    }
}
