/*
 * Base for the delegate-backed global steps. ESIExecute is bound to OnExecute at construction, so
 * it dispatches to the subclass override.
 */
using SyreRia.ESI.Parameter.Generic;
using System;

namespace SyreRia.ESI.Global.Generic
{
    internal abstract class ESIGlobalExecuteBase<TData> : Execute.Generic.ESIExecuteBase<TData>
    {
        protected Action ESIExecute { get; set; }

        protected ESIGlobalExecuteBase()
        {
            ESIExecute = OnExecute;
        }

        internal override Interface.Generic.IESIExecute<TData> LoadParameter(ESIParameter<TData> esiParameter)
        {
            base.LoadParameter(esiParameter);
            (ESIExecute?.Target as ESIGlobalBase<TData>)?.LoadParameter(esiParameter);
            return this;
        }
    }
}
