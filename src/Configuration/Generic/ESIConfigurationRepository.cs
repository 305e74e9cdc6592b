/*
 * Repository configuration that adds nothing to the base, so it exposes only what the base already
 * provides for its interface.
 */
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Parameter.Generic;
using SyreRia.ESI.Scope.Generic;

namespace SyreRia.ESI.Configuration.Generic
{
    internal class ESIConfigurationRepository<TData> : ESIConfigurationBase<TData>, IESIConfigurationRepository<TData>
    {
        public ESIConfigurationRepository(ESIParameter<TData> esiParameter)
            : base(esiParameter)
        {
        }

        #region Interface IESIConfigurationRepository

        #endregion
    }
}
