/*
 * Configuration handed to a controller's OnExecute. It is wired to the controller's scope, so data
 * and nested instances go to that scope as well as to the parameter.
 */
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Instance.Generic;
using SyreRia.ESI.Scope.Generic;
using System;

namespace SyreRia.ESI.Configuration.Generic
{
    internal class ESIConfigurationController<TData> : ESIConfigurationBase<TData>, IESIConfigurationController<TData>
    {
        public ESIConfigurationController(ESIScopeBase<TData> esiScope)
            : base(esiScope.ESIParameter)
        {
            ESIScope = esiScope;
        }

        internal ESIScopeBase<TData> ESIScope { get; set; }

        protected override void OnLoadData(TData data)
        {
            // A scope in Load mode ignores data loaded through the configuration and keeps the
            // data already loaded into it.
            if (ESIScope.ESIScopeType == ESIScopeType.Load)
                return;

            base.OnLoadData(data);
            ESIScope.LoadData(data);
        }
        #region Interface IESIConfigurationController

        public void LoadScope(Action<ESIInstanceBase<TData>> esiAction)
        {
            // Once the scope's parameter records an Execution end, no further instances are added.
            if (ESIScope.ESIParameter.EndType == ESIEndType.Execution)
                return;

            ESIScope.LoadScope(esiAction);
        }

        #endregion

    }
}
