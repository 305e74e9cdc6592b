/*
 * Runs a caller-supplied delegate as a repository step on a configuration wrapping the shared
 * parameter. A normal return marks success; an exception marks failure with Execution, records it,
 * calls any OnException handler and rethrows. Either way the end type and success are copied back
 * to the parameter.
 */
using System;

namespace SyreRia.ESI.Global.Generic
{
    internal class ESIGlobalRepository<TData> : ESIGlobalExecuteBase<TData>
    {
        private System.Action<Configuration.Generic.ESIConfigurationRepository<TData>> ESIGlobal { get; set; }

        #region Constructor

        internal ESIGlobalRepository(System.Action<Configuration.Generic.ESIConfigurationRepository<TData>> esiGlobal)
        {
            ESIGlobal = esiGlobal;
        }

        #endregion Constructor

        #region Method

        internal override void OnExecute()
        {
            using (var esiConfiguration = new Configuration.Generic.ESIConfigurationRepository<TData>(ESIParameter))
            {
                try
                {
                    ESIGlobal(esiConfiguration);
                    // These lines overwrite anything the delegate wrote, so a delegate that
                    // returns always ends as Default and true.
                    esiConfiguration.Success = true;
                    esiConfiguration.EndType = ESIEndType.Default;
                }
                catch (Exception ex)
                {
                    esiConfiguration.Success = false;
                    esiConfiguration.Exception = ex;
                    esiConfiguration.EndType = ESIEndType.Execution;
                    esiConfiguration.OnException?.Invoke(esiConfiguration);
                    // The rethrow is caught by OnWithoutTransaction, which keeps it in the
                    // result's exception list.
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
