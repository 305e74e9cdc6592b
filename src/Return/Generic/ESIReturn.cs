/*
 * Typed return that carries the data. Instances come from CreateInstance because the constructor
 * is protected.
 */
using SyreRia.ESI.Interface;
using System;

namespace SyreRia.ESI.Return.Generic
{
    [Serializable]
    public class ESIReturn<TData> : ESIReturnBase
    {

        protected ESIReturn() : base() { }

        public static ESIReturn<TData> CreateInstance() {
            return new ESIReturn<TData>();
        }

        public TData Data { get; set; }

    }

}
