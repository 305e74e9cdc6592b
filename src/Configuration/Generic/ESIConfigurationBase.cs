/*
 * Holds the state every configuration kind exposes to user code: a parameter carrying the data, a
 * success flag that starts true, and success, failure and exception callbacks that start unset.
 * The parameter is created on first read when none was supplied. LoadData goes through the
 * overridable OnLoadData, so subclasses can change where data goes. Disposing clears the parameter
 * reference and the callbacks and restores Success to true.
 */
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;
using SyreRia.ESI.Instance.Generic;
using System;
using SyreRia.ESI.Parameter.Generic;
using SyreRia.ESI.Scope.Generic;
using SyreRia.ESI.Execute.Generic;

namespace SyreRia.ESI.Configuration.Generic
{
    internal abstract class ESIConfigurationBase<TData> : ESIBase, IESIEndType, IESIException, IDisposable
    {
        private ESIParameter<TData> _esiParameter;

        protected ESIConfigurationBase()
           : base()
        {
            Success = true;
            OnSuccess = null;
            OnFailure = null;
            OnException = null;
        }

        protected ESIConfigurationBase(ESIParameter<TData> esiParameter)
            : base()
        {
            ESIParameter = esiParameter;
            Success = true;
            OnSuccess = null;
            OnFailure = null;
            OnException = null;
        }

        internal ESIParameter<TData> ESIParameter
        {
            get
            {
                // Reading after Dispose, which nulls the field, yields a fresh empty parameter
                // instead of null.
                if (_esiParameter == null)
                    _esiParameter = ESIParameter<TData>.CreateInstance();

                return _esiParameter;
            }
            private set
            {
                _esiParameter = value;
            }
        }

        public TData Data
        {
            get { return ESIParameter.Data; }
        }

        public Action<IESIEndType> OnSuccess { get; set; }

        public Action<IESIEndType> OnFailure { get; set; }

        public Action<IESIException> OnException { get; set; }

        /// <summary>
        /// ESIBusinessBase fills this in when its step throws.
        /// </summary>
        public Exception Exception { get; internal set; }

        internal void OnLoadParameter(ESIParameter<TData> esiParameter)
        {
            ESIParameter = esiParameter;
        }

        /// <summary>
        /// Writes straight into the parameter, so the data is visible to anything else holding that
        /// same parameter instance.
        /// </summary>
        protected virtual void OnLoadData(TData data)
        {
            ESIParameter.Data = data;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ESIParameter = null;
                Success = true;
                OnSuccess = null;
                OnFailure = null;
                OnException = null;
            }
        }

        #region Methods
        public void LoadData(TData data)
        {
            OnLoadData(data);
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion

    }
}
