/*
 * Base for one executable step over data of type TData. It keeps a parameter holding the input
 * data, end type and success, and a result; both are created on first use. Execute, called through
 * either interface, goes to OnPrepare. OnPrepare runs the subclass's OnExecute directly, or inside
 * a transaction when ESITransactionScope returns an attribute for the runtime type.
 * OnWithoutTransaction stores any exception in the result, then copies data, end type and success
 * from the parameter. Subclasses therefore report their outcome by writing to ESIParameter.
 */
using System;

namespace SyreRia.ESI.Execute.Generic
{
    public abstract class ESIExecuteBase<TData> : Framework.ESIFrameworkBase, Interface.Generic.IESIExecute<TData>,
        Interface.IESIExecute
    {
        #region Constructor

        private Parameter.Generic.ESIParameter<TData> _esiParameter;
        private Return.Generic.ESIReturn<TData> _esiReturn;

        protected ESIExecuteBase()
        {
        }

        /// <summary>
        /// The data lands on a freshly created parameter, which LoadParameter may later replace.
        /// </summary>
        protected ESIExecuteBase(TData data)
        {
            LoadData(data);
        }

        #endregion Constructor

        #region Property

        /// <summary>
        /// The setter lets several steps share one parameter object, so one step's changes to Data
        /// are seen by the next.
        /// </summary>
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
            set => _esiParameter = value;
        }

        /// <summary>
        /// The same result object serves every Execute on this instance, so ListException
        /// accumulates across repeated runs.
        /// </summary>
        internal Return.Generic.ESIReturn<TData> ESIReturn
        {
            get
            {
                if (_esiReturn == null)
                {
                    _esiReturn = Return.Generic.ESIReturn<TData>.CreateInstance();
                }

                return _esiReturn;
            }
            private set => _esiReturn = value;
        }

        #endregion Property

        #region Method

        /// <summary>
        /// Returns this so callers can chain LoadParameter(...).Execute(). It is virtual so global
        /// steps can extend it.
        /// </summary>
        internal virtual Interface.Generic.IESIExecute<TData> LoadParameter(
            Parameter.Generic.ESIParameter<TData> esiParameter)
        {
            ESIParameter = esiParameter;
            return this;
        }

        internal Interface.Generic.IESIExecute<TData> LoadData(TData data)
        {
            ESIParameter.Data = data;
            return this;
        }

        /// <summary>
        /// The exception is swallowed, so callers find it only in ListException. The finally block
        /// still copies whatever end type and success the subclass's catch path wrote to the
        /// parameter.
        /// </summary>
        private Return.Generic.ESIReturn<TData> OnWithoutTransaction()
        {
            try
            {
                OnExecute();
            }
            catch (Exception ex)
            {
                ESIReturn.ListException.Add(ex);
            }
            finally
            {
                ESIReturn.Data = ESIParameter.Data;
                ESIReturn.EndType = ESIParameter.EndType;
                ESIReturn.Success = ESIParameter.Success;
            }

            return ESIReturn;
        }

        private Return.Generic.ESIReturn<TData> OnPrepare()
        {
            Return.Generic.ESIReturn<TData> esiReturn = null;

            var esiAttribute = ESITransactionScope(GetType());
            if (esiAttribute == null)
            {
                esiReturn = OnWithoutTransaction();
            }
            else
            {
                // The cast holds because the delegate passed is OnWithoutTransaction, which
                // returns the generic result.
                esiReturn = (Return.Generic.ESIReturn<TData>) esiAttribute.TransactionExecute(OnWithoutTransaction);
            }

            return esiReturn;
        }

        Interface.IESIReturnBase Interface.IESIExecute.Execute()
        {
            return OnPrepare();
        }

        public Return.Generic.ESIReturn<TData> Execute()
        {
            return OnPrepare();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _esiParameter = null;
            }
        }

        #endregion Method
    }
}
