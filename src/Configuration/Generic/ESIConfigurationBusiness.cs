/*
 * Business-step configuration whose Execute fires one callback after the user's setup: OnSuccess
 * when Success is still true, otherwise OnFailure.
 */
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Parameter.Generic;
using SyreRia.ESI.Scope.Generic;

namespace SyreRia.ESI.Configuration.Generic
{
    internal class ESIConfigurationBusiness<TData> : ESIConfigurationBase<TData>, IESIConfigurationBusiness<TData>
    {
        public ESIConfigurationBusiness(ESIParameter<TData> esiParameter)
            : base(esiParameter)
        {
        }
        #region Methods

        internal void Execute()
        {
            // Success starts as true, so OnFailure runs only if user code set it to false.
            if (Success)
                OnSuccess?.Invoke(this);
            else
                OnFailure?.Invoke(this);
        }

        #endregion

    }
}
