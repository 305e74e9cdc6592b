/*
 * Runs a caller-supplied delegate as a business step. OnExecute wraps the shared parameter in a
 * business configuration, lets the delegate configure it, then calls the configuration's Execute,
 * which decides the outcome. On failure it records the exception, marks Execution, calls any
 * OnException handler and rethrows. In every case the configuration's end type and success are
 * copied back to the parameter.
 */
using System;

namespace SyreRia.ESI.Global.Generic
{
    internal class ESIGlobalBusiness<TData> : ESIGlobalExecuteBase<TData>
    {
        private System.Action<Interface.Generic.IESIConfigurationBusiness<TData>> ESIGlobal { get; set; }

        #region Constructor

        internal ESIGlobalBusiness(System.Action<Interface.Generic.IESIConfigurationBusiness<TData>> esiGlobal)
        {
            ESIGlobal = esiGlobal;
        }

        #endregion Constructor

        #region Method

        internal override void OnExecute()
        {
            using (var esiConfiguration = new Configuration.Generic.ESIConfigurationBusiness<TData>(ESIParameter))
            {
                try
                {
                    ESIGlobal.Invoke(esiConfiguration);
                    esiConfiguration.Execute();
                }
                catch (Exception ex)
                {
                    esiConfiguration.Exception = ex;
                    esiConfiguration.EndType = ESIEndType.Execution;
                    esiConfiguration.OnException?.Invoke(esiConfiguration);
                    // The rethrow reaches ESIExecuteBase.OnWithoutTransaction, which adds the
                    // exception to the result's ListException.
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
