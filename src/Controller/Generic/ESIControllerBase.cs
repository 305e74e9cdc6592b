/*
 * Base for controllers. Execute lets the subclass configure the controller's scope through
 * OnExecute and then takes the scope's return value. If the controller's type carries an
 * ESITransactionScopeAttribute, the return is produced through that attribute's
 * TransactionExecute. Otherwise it is taken directly, and a Load-mode scope rethrows its first
 * recorded exception. The scope is created lazily and disposed with the controller, so LoadData,
 * LoadParameter and LoadScopeType can seed it before Execute.
 */
using SyreRia.ESI.Configuration.Generic;
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Parameter.Generic;
using SyreRia.ESI.Return.Generic;
using SyreRia.ESI.Scope.Generic;
using System;

namespace SyreRia.ESI.Controller.Generic
{
    public abstract class ESIControllerBase<TData> : IESIExecute, IESIExecute<TData>, IDisposable
    {
        private ESIScopeBase<TData> _esiScope;

        #region Constructors
        protected ESIControllerBase()
            : base()
        {
        }
        protected ESIControllerBase(TData data)
            : this()
        {
            LoadData(data);
        }
        #endregion

        #region Properties and Methods

        internal ESIScopeBase<TData> ESIScope
        {
            get
            {
                if (_esiScope == null)
                    _esiScope = new ESIScope<TData>();

                return _esiScope;
            }
            private set
            {
                _esiScope = value;
            }
        }

        internal void LoadData(TData data)
        {
            ESIScope.LoadData(data);
        }

        internal IESIExecute<TData> LoadParameter(ESIParameter<TData> esiParameter)
        {
            ESIScope.LoadParameter(esiParameter);
            return this;
        }

        internal void LoadScopeType(ESIScopeType esiScopeType)
        {
            ESIScope.LoadScopeType(esiScopeType);
        }

        private ESIReturn<TData> OnPrepare()
        {
            ESIReturn<TData> esiReturn = null;

            // The lookup uses GetType(), so the attribute is found on the concrete derived
            // controller and not only on this base.
            var esiTransactionScope = ESIScope.ESITransactionScope(GetType());

            // The configuration is disposed before the return is built, so its callbacks and
            // parameter reference are already cleared at that point.
            using (var esiConfiguration = new ESIConfigurationController<TData>(ESIScope))
            {
                OnExecute(esiConfiguration);
            }

            LoadParameter(ESIScope.ESIParameter);

            if (esiTransactionScope == null)
            {
                esiReturn = ESIScope.Return();

                if (ESIScope.ESIScopeType == ESIScopeType.Load)
                    esiReturn.Validate();
            }
            else
                esiReturn = (ESIReturn<TData>)esiTransactionScope.TransactionExecute(ESIScope.Return);

            return esiReturn;
        }

        public ESIReturn<TData> Execute()
        {
            return OnPrepare();
        }

        IESIReturnBase IESIExecute.Execute()
        {
            return OnPrepare();
        }

        protected abstract void OnExecute(IESIConfigurationController<TData> esiConfiguration);

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Because the getter is lazy, disposing a controller whose scope was never used
                // first creates a scope just to dispose it.
                ESIScope.Dispose();
                ESIScope = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion

    }
}
