/*
 * Base for repository steps. Subclasses implement the configuration overload of OnExecute, and the
 * parameterless override runs it on a repository configuration built over the shared parameter. A
 * normal return sets Default and true. An exception sets Execution and false, records the
 * exception, calls any OnException handler and rethrows. In every case the end type and success go
 * back to the parameter, where the execute base reads them into the result.
 */
using System;

namespace SyreRia.ESI.Repository.Generic
{
    public abstract class ESIRepositoryBase<TData> : Execute.Generic.ESIExecuteBase<TData>
    {
        #region Constructor

        protected ESIRepositoryBase()
        {
        }

        protected ESIRepositoryBase(TData data) : base(data)
        {
        }

        #endregion Constructor

        #region Method

        protected abstract void OnExecute(Interface.Generic.IESIConfigurationRepository<TData> esiConfiguration);

        internal override void OnExecute()
        {
            using (var esiConfiguration = new Configuration.Generic.ESIConfigurationRepository<TData>(ESIParameter))
            {
                try
                {
                    OnExecute(esiConfiguration);
                    esiConfiguration.EndType = ESIEndType.Default;
                    esiConfiguration.Success = true;
                }
                catch (Exception ex)
                {
                    esiConfiguration.Exception = ex;
                    esiConfiguration.EndType = ESIEndType.Execution;
                    esiConfiguration.Success = false;
                    esiConfiguration.OnException?.Invoke(esiConfiguration);
                    throw;
                }
                finally
                {
                    ESIParameter.EndType = esiConfiguration.EndType;
                    ESIParameter.Success = esiConfiguration.Success;
                }
            }
        }

        #endregion Method
    }
}
