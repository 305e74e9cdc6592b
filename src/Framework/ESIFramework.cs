/*
 * Base classes for the framework's executable objects. ESIFrameworkBase finds a transaction-scope
 * attribute on a type and provides the disposable pattern. ESIFrameworkScopeBase adds a scope
 * role, Master by default, and EndExecution, which runs OnExecute and only then clears the
 * subclass's lists.
 */
using SyreRia.ESI.Configuration.Generic;
using SyreRia.ESI.Parameter.Generic;
using SyreRia.ESI.Scope.Generic;
using System;

namespace SyreRia.ESI.Framework
{
    public abstract class ESIFrameworkBase : IDisposable
    {
        #region Abstract
        internal abstract void OnExecute();
        #endregion

        protected ESIFrameworkBase()
            : base()
        {
        }

        internal ESITransactionScopeAttribute ESITransactionScope(Type type)
        {
            ESITransactionScopeAttribute esiTransactionScope = null;
            var listAttribute = Attribute.GetCustomAttributes(type);

            if (listAttribute != null)
                foreach (var esiAttribute in listAttribute)
                {
                    // The match is on the exact type, so a subclass of
                    // ESITransactionScopeAttribute is not picked up, and only the first match is
                    // returned.
                    if (esiAttribute.GetType() == typeof(ESITransactionScopeAttribute))
                    {
                        esiTransactionScope = (ESITransactionScopeAttribute)esiAttribute;
                        break;
                    }
                }

            return esiTransactionScope;
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    public abstract class ESIFrameworkScopeBase : ESIFrameworkBase
    {
        #region Abstract
        internal abstract void OnClearList();
        #endregion

        protected ESIFrameworkScopeBase()
            : base()
        {
            ESIScopeType = ESIScopeType.Master;
        }

        internal ESIScopeType ESIScopeType { get; private set; }

        internal void LoadScopeType(ESIScopeType esiScopeType)
        {
            ESIScopeType = esiScopeType;
        }

        protected void EndExecution()
        {
            OnExecute();
            // Clearing comes after execution, so the lists are still filled while OnExecute runs.
            OnClearList();
        }

        #region IDisposable Support
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing returns the role to Master, the same as a newly constructed scope.
                ESIScopeType = ESIScopeType.Master;
            }
        }

        #endregion
    }

}
