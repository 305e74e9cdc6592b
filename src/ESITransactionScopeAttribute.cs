/*
 * Marks a class so that its work runs inside a System.Transactions scope, and builds that scope
 * from the attribute's settings. The constructors fix the isolation level, scope option and
 * interop option, which default to Serializable, Required and Automatic. Every constructor starts
 * the timeout at the transaction manager's default. TransactionOptions turns these settings into
 * options for a new TransactionScope. Both TransactionExecute overloads open that scope, run the
 * supplied delegate and complete the scope only if the delegate returns normally.
 */
using System.Transactions;

namespace SyreRia.ESI
{
    /// <summary>
    /// There is at most one per class, and derived classes also report it because Inherited is
    /// true.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ESITransactionScopeAttribute : System.Attribute
    {
        private readonly IsolationLevel _isolationLevel;
        private readonly TransactionScopeOption _transactionScopeOption;
        private readonly EnterpriseServicesInteropOption _enterpriseServicesInteropOption;
        /// <summary>
        /// This is the only setting that is not readonly, because TimeOut has a setter.
        /// </summary>
        private System.TimeSpan _timeOut;

        #region Constructor

        /// <summary>
        /// With no arguments the defaults are Serializable isolation, a Required scope, Automatic
        /// interop and the manager's default timeout.
        /// </summary>
        public ESITransactionScopeAttribute()
        {
            _isolationLevel = IsolationLevel.Serializable;
            _transactionScopeOption = TransactionScopeOption.Required;
            _enterpriseServicesInteropOption = EnterpriseServicesInteropOption.Automatic;
            _timeOut = TransactionManager.DefaultTimeout;
        }

        public ESITransactionScopeAttribute(IsolationLevel isolationLevel)
        {
            _isolationLevel = isolationLevel;
            _transactionScopeOption = TransactionScopeOption.Required;
            _enterpriseServicesInteropOption = EnterpriseServicesInteropOption.Automatic;
            _timeOut = TransactionManager.DefaultTimeout;
        }

        public ESITransactionScopeAttribute(IsolationLevel isolationLevel,
            TransactionScopeOption transactionScopeOption)
        {
            _isolationLevel = isolationLevel;
            _transactionScopeOption = transactionScopeOption;
            _enterpriseServicesInteropOption = EnterpriseServicesInteropOption.Automatic;
            _timeOut = TransactionManager.DefaultTimeout;
        }

        public ESITransactionScopeAttribute(IsolationLevel isolationLevel,
            EnterpriseServicesInteropOption enterpriseServicesInteropOption)
        {
            _isolationLevel = isolationLevel;
            _transactionScopeOption = TransactionScopeOption.Required;
            _enterpriseServicesInteropOption = enterpriseServicesInteropOption;
            _timeOut = TransactionManager.DefaultTimeout;
        }

        public ESITransactionScopeAttribute(IsolationLevel isolationLevel, TransactionScopeOption transactionScopeOption,
            EnterpriseServicesInteropOption enterpriseServicesInteropOption)
        {
            _isolationLevel = isolationLevel;
            _transactionScopeOption = transactionScopeOption;
            _enterpriseServicesInteropOption = enterpriseServicesInteropOption;
            _timeOut = TransactionManager.DefaultTimeout;
        }

        #endregion Constructor

        #region Property

        public IsolationLevel IsolationLevel => _isolationLevel;

        public TransactionScopeOption TransactionScopeOption => _transactionScopeOption;

        public EnterpriseServicesInteropOption EnterpriseServicesInteropOption => _enterpriseServicesInteropOption;

        /// <summary>
        /// Setting System.TimeSpan.MinValue makes TransactionOptions leave Timeout unset instead of
        /// copying it.
        /// </summary>
        public System.TimeSpan TimeOut
        {
            get => _timeOut;
            set => _timeOut = value;
        }

        public TransactionOptions TransactionOptions
        {
            get
            {
                // The isolation level always comes from the attribute. The timeout is copied only
                // when it is not MinValue.
                var transactionOptions = new TransactionOptions {IsolationLevel = IsolationLevel};

                if (TimeOut != System.TimeSpan.MinValue)
                {
                    transactionOptions.Timeout = TimeOut;
                }

                return transactionOptions;
            }
        }

        #endregion Property

        #region Method

        /// <summary>
        /// Complete is reached only if esiAction returns. If it throws, the scope is disposed
        /// uncompleted, the transaction rolls back and the exception propagates.
        /// </summary>
        public void TransactionExecute(System.Action esiAction)
        {
            using (var transactionScope =
                new TransactionScope(TransactionScopeOption, TransactionOptions, EnterpriseServicesInteropOption))
            {
                esiAction();
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Validate runs inside the scope before Complete. If it throws, the scope is disposed
        /// without Complete and the work rolls back.
        /// </summary>
        public Interface.IESIReturnBase TransactionExecute(
            System.Func<Interface.IESIReturnBase> esiFunc)
        {
            Interface.IESIReturnBase esiReturn = null;
            using (var transactionScope =
                new TransactionScope(TransactionScopeOption, TransactionOptions, EnterpriseServicesInteropOption))
            {
                esiReturn = esiFunc();
                esiReturn.Validate();
                transactionScope.Complete();
            }

            return esiReturn;
        }

        #endregion Method
    }
}
