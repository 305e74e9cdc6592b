/*
 * Builds and runs an ordered pipeline of steps over one shared parameter. Each LoadScope call
 * appends a scope-data entry and passes a new instance to the caller's action, which registers
 * steps into that entry. OnExecute walks the entries in order and each entry's steps by position.
 * A Scope end stops the current entry, and an Execution end stops everything. The final result is
 * kept in ESIReturnDefault and the entries are cleared. Return calls EndExecution and hands back
 * ESIReturnDefault.
 */
using System;
using System.Collections.Generic;

namespace SyreRia.ESI.Scope.Generic
{
    /// <summary>
    /// Holds the steps of one LoadScope call. For each position i, one list holds the step and the
    /// other holds null.
    /// </summary>
    internal class ESIScopeData<TData>
    {
        public ESIScopeData(Instance.Generic.ESIInstanceBase<TData> esiInstance)
        {
            ESIInstance = esiInstance;
            ListESIExecuteData = new List<Interface.Generic.IESIExecute<TData>>();
            ListESIExecute = new List<Interface.IESIExecute>();
        }

        #region Property

        public Instance.Generic.ESIInstanceBase<TData> ESIInstance { get; set; }

        public List<Interface.Generic.IESIExecute<TData>> ListESIExecuteData { get; set; }

        public List<Interface.IESIExecute> ListESIExecute { get; set; }

        #endregion Property
    }

    public abstract class ESIScopeBase<TData> : Framework.ESIFrameworkScopeBase,
        Interface.Generic.IESILoadScope<TData>
    {
        private List<ESIScopeData<TData>> _listESIScopeData;
        private Parameter.Generic.ESIParameter<TData> _esiParameter;
        private Return.Generic.ESIReturn<TData> _esiReturnDefault;

        protected ESIScopeBase()
        {
        }

        #region Property

        internal List<ESIScopeData<TData>> ListESIScopeData
        {
            get
            {
                if (_listESIScopeData == null)
                {
                    _listESIScopeData = new List<ESIScopeData<TData>>();
                }

                return _listESIScopeData;
            }
            set => _listESIScopeData = value;
        }

        /// <summary>
        /// Return hands out this result. OnExecute replaces it after a run with steps.
        /// </summary>
        internal Return.Generic.ESIReturn<TData> ESIReturnDefault
        {
            get
            {
                if (_esiReturnDefault == null)
                {
                    _esiReturnDefault = SyreRia.ESI.Return.Generic.ESIReturn<TData>.CreateInstance();
                }

                return _esiReturnDefault;
            }
            set => _esiReturnDefault = value;
        }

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

        /// <summary>
        /// dynamic resolves LoadParameter and Execute on a step held as object. The using disposes
        /// each step after its one run. Writing the step's end type and success back to the
        /// parameter lets later registrations and the loop see them.
        /// </summary>
        private Return.Generic.ESIReturn<TData> ExecuteBase(object esiExecute)
        {
            Return.Generic.ESIReturn<TData> esiReturn = null;
            using (dynamic esiInstance = esiExecute)
            {
                esiReturn = esiInstance.LoadParameter(ESIParameter).Execute();
            }

            ESIParameter.EndType = esiReturn.EndType;
            ESIParameter.Success = esiReturn.Success;
            return esiReturn;
        }

        internal override void OnExecute()
        {
            // With no entries nothing runs, and the result simply mirrors the parameter.
            if (ListESIScopeData.Count == 0)
            {
                ESIReturnDefault.Data = ESIParameter.Data;
                ESIReturnDefault.EndType = ESIParameter.EndType;
                ESIReturnDefault.Success = ESIParameter.Success;
            }
            else
            {
                // The result starts as the parameter, as above. Steps from ListESIExecute only
                // change EndType and Success on this object; its Data and exceptions stay as they were.
                var esiReturn = SyreRia.ESI.Return.Generic.ESIReturn<TData>.CreateInstance();
                esiReturn.Data = ESIParameter.Data;
                esiReturn.EndType = ESIParameter.EndType;
                esiReturn.Success = ESIParameter.Success;
                foreach (var esiScopeData in ListESIScopeData)
                {
                    if (esiScopeData == null)
                    {
                        continue;
                    }

                    // Both lists are indexed by the same i, which relies on ESIInstanceBase
                    // keeping them the same length.
                    for (var i = 0; i < esiScopeData.ListESIExecuteData.Count; i++)
                    {
                        var esiExecuteData = esiScopeData.ListESIExecuteData[i];
                        if (esiExecuteData == null)
                        {
                            var esiExecute = esiScopeData.ListESIExecute[i];
                            if (esiExecute == null)
                            {
                                continue;
                            }

                            var esiExecuteReturn = esiExecute.Execute();
                            esiExecuteReturn.Validate();
                            esiReturn.EndType = esiExecuteReturn.EndType;
                            esiReturn.Success = esiExecuteReturn.Success;
                        }
                        else
                        {
                            // This replaces the running result wholesale, so earlier results' data
                            // and exceptions are dropped. For entries A(TData), B(other),
                            // C(TData), the final result is C's. If B ends with Scope, C is
                            // skipped and the next entry runs.
                            esiReturn = ExecuteBase(esiExecuteData);
                        }

                        if (esiReturn.EndType == ESIEndType.Scope || esiReturn.EndType == ESIEndType.Execution)
                        {
                            break;
                        }
                    }

                    // Only Execution stops the outer loop, so a Scope end ends just the current
                    // entry.
                    if (esiReturn.EndType == ESIEndType.Execution)
                    {
                        break;
                    }
                }

                ESIReturnDefault = esiReturn;

                // Steps run once per registration. A later OnExecute without a new LoadScope takes
                // the empty branch.
                OnClearList();
            }
        }

        internal override void OnClearList()
        {
            ListESIScopeData.Clear();
        }

        /// <summary>
        /// Only a Master scope adopts an outside parameter; any other scope keeps its own.
        /// </summary>
        internal void LoadParameter(Parameter.Generic.ESIParameter<TData> esiParameter)
        {
            if (ESIScopeType == ESIScopeType.Master)
            {
                ESIParameter = esiParameter;
            }
        }

        /// <summary>
        /// Ignored unless the scope type is Master.
        /// </summary>
        public void LoadData(TData data)
        {
            if (ESIScopeType == ESIScopeType.Master)
            {
                ESIParameter.Data = data;
            }
        }

        public void LoadScope(System.Action<Instance.Generic.ESIInstanceBase<TData>> esiAction)
        {
            var esiInstance = new Instance.Generic.ESIInstance<TData>(this);
            // The entry is added before the action runs so that OnAddInstance's Last() finds it.
            ListESIScopeData.Add(new ESIScopeData<TData>(esiInstance));
            esiAction(esiInstance);
        }

        public Return.Generic.ESIReturn<TData> Return()
        {
            EndExecution();
            return ESIReturnDefault;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                ESIParameter = null;
                ESIReturnDefault = null;
            }
        }

        #endregion Method
    }
}
