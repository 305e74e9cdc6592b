/*
 * Collects the steps registered inside one LoadScope call and appends them to the owning scope's
 * last scope-data entry. Steps over the scope's own TData share the scope's parameter and go into
 * ListESIExecuteData. Steps over other data keep their own data and go into ListESIExecute. Each
 * add puts null in the other list so the two lists stay the same length, and position i names one
 * step, which the scope runs in order.
 */
using System.Linq;
using SyreRia.ESI.Controller.Generic;
using SyreRia.ESI.Global.Generic;
using SyreRia.ESI.Interface;
using SyreRia.ESI.Interface.Generic;

namespace SyreRia.ESI.Instance.Generic
{
    public abstract class ESIInstanceBase<TData>
    {
        private readonly Scope.Generic.ESIScopeBase<TData> _esiScope;

        protected ESIInstanceBase(Scope.Generic.ESIScopeBase<TData> esiScope)
        {
            _esiScope = esiScope;
        }

        #region Property

        internal Scope.Generic.ESIScopeBase<TData> ESIScope => _esiScope;

        #endregion Property

        #region Method

        internal void OnAddInstanceData(IESIExecute<TData> esiExecute)
        {
            // Once the shared parameter has ended with Execution, new steps are dropped without
            // notice.
            if (ESIScope.ESIParameter.EndType == ESIEndType.Execution)
            {
                return;
            }

            // Last is the entry LoadScope added just before calling the action. Enumerable.Last
            // throws InvalidOperationException if the list is empty.
            var esiScopeData = ESIScope.ListESIScopeData.Last();
            esiScopeData.ListESIExecuteData.Add(esiExecute);
            // The null keeps ListESIExecute aligned with ListESIExecuteData by index.
            esiScopeData.ListESIExecute.Add(null);
        }

        internal void OnAddInstance(IESIExecute esiExecute)
        {
            if (ESIScope.ESIParameter.EndType == ESIEndType.Execution)
            {
                return;
            }

            var esiScopeData = ESIScope.ListESIScopeData.Last();
            esiScopeData.ListESIExecuteData.Add(null);
            esiScopeData.ListESIExecute.Add(esiExecute);
        }

        #region Global

        /// <summary>
        /// The delegate sees and changes the same parameter as the scope's other TData steps.
        /// </summary>
        public void AddGlobal(System.Action<IESIConfigurationBusiness<TData>> esiExtern)
        {
            var esiGlobal = new ESIGlobalBusiness<TData>(esiExtern);
            esiGlobal.LoadParameter(ESIScope.ESIParameter);
            OnAddInstanceData(esiGlobal);
        }

        public void AddGlobal(System.Action<IESIConfigurationRepository<TData>> esiExtern)
        {
            var esiGlobal = new ESIGlobalRepository<TData>(esiExtern);
            esiGlobal.LoadParameter(ESIScope.ESIParameter);
            OnAddInstanceData(esiGlobal);
        }

        #endregion Global

        #region Business

        public void AddBusiness<TBusiness>() where TBusiness : Business.Generic.ESIBusinessBase<TData>, new()
        {
            TBusiness esiBusiness = new TBusiness();
            esiBusiness.LoadParameter(ESIScope.ESIParameter);
            OnAddInstanceData(esiBusiness);
        }

        /// <summary>
        /// The step gets its own data rather than the scope parameter. Its outcome reaches the
        /// scope result only as end type and success.
        /// </summary>
        public void AddBusiness<TBusiness, TDataExtern>(TDataExtern dataExtern)
            where TBusiness : Business.Generic.ESIBusinessBase<TDataExtern>, IESIExecute, new()
        {
            TBusiness esiBusiness = new TBusiness();
            esiBusiness.LoadData(dataExtern);
            OnAddInstance(esiBusiness);
        }

        #endregion Business

        #region Repository

        public void AddRepository<TRepository>() where TRepository : Repository.Generic.ESIRepositoryBase<TData>, new()
        {
            TRepository esiRepository = new TRepository();
            esiRepository.LoadParameter(ESIScope.ESIParameter);
            OnAddInstanceData(esiRepository);
        }

        public void AddRepository<TRepository, TDataExtern>(TDataExtern dataExtern)
            where TRepository : Repository.Generic.ESIRepositoryBase<TDataExtern>, IESIExecute, new()
        {
            TRepository esiRepository = new TRepository();
            esiRepository.LoadData(dataExtern);
            OnAddInstance(esiRepository);
        }

        #endregion Repository

        #region Controller

        public void AddController<TController>() where TController : ESIControllerBase<TData>, new()
        {
            TController esiController = new TController();
            esiController.LoadParameter(ESIScope.ESIParameter);
            // The controller is marked with the Load scope type before it is queued.
            esiController.LoadScopeType(ESIScopeType.Load);
            OnAddInstanceData(esiController);
        }

        public void AddController<TController, TDataExtern>(
            TDataExtern dataExtern) where TController : Controller.Generic.ESIControllerBase<TDataExtern>, IESIExecute,
            new()
        {
            TController esiController = new TController();
            esiController.LoadData(dataExtern);
            esiController.LoadScopeType(ESIScopeType.Load);
            OnAddInstance(esiController);
        }

        #endregion Controller

        #endregion Method
    }

    /// <summary>
    /// A concrete type with no additions, so the scope can create an instance to pass to LoadScope
    /// actions.
    /// </summary>
    public class ESIInstance<TData> : ESIInstanceBase<TData>
    {
        public ESIInstance(Scope.Generic.ESIScopeBase<TData> esiScope) : base(esiScope)
        {
        }
    }
}
