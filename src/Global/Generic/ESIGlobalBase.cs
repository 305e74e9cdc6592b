/*
 * Base for objects that hold a parameter of TData outside a scope. The parameter is created on
 * first read; LoadParameter can replace it, and OnLoadData fills its Data. Dispose follows the
 * standard dispose pattern and only drops the parameter reference.
 */
using System;

namespace SyreRia.ESI.Global.Generic
{
    public abstract class ESIGlobalBase<TData> : IDisposable
    {
        private Parameter.Generic.ESIParameter<TData> _esiParameter;

        protected ESIGlobalBase()
        {
            // Null means unset, so the next read of ESIParameter creates a fresh empty parameter.
            ESIParameter = null;
        }

        protected ESIGlobalBase(TData data)
        {
            OnLoadData(data);
        }

        #region Property

        internal Parameter.Generic.ESIParameter<TData> ESIParameter
        {
            get
            {
                if (_esiParameter == null)
                {
                    _esiParameter = Parameter.Generic.ESIParameter<TData>.CreateInstance();
                }

                return _esiParameter;
            }
            private set => _esiParameter = value;
        }

        #endregion Property

        #region Method

        internal void LoadParameter(Parameter.Generic.ESIParameter<TData> esiParameter)
        {
            ESIParameter = esiParameter;
        }

        internal void OnLoadData(TData data)
        {
            ESIParameter.Data = data;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After disposal a read of ESIParameter does not fail; it silently creates a new
                // empty parameter.
                ESIParameter = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Method
    }
}
