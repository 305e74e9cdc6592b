/*
 * Input data plus the inherited end type and success flag. The protected constructor leaves
 * CreateInstance as the way code here builds one.
 */
using System;

namespace SyreRia.ESI.Parameter.Generic
{
    [Serializable]
    internal class ESIParameter<TData> : ESIBase
    {
        protected ESIParameter()
        {
        }

        #region Property

        public TData Data { get; set; }

        #endregion Property

        #region Method

        public static ESIParameter<TData> CreateInstance()
        {
            return new ESIParameter<TData>();
        }

        #endregion Method
    }
}
