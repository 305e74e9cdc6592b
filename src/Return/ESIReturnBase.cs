/*
 * Result shared by all returns: it starts as successful, with a Default end and an empty exception
 * list.
 */
using SyreRia.ESI.Interface;
using System;
using System.Collections.Generic;

namespace SyreRia.ESI.Return
{
    [Serializable]
    public abstract class ESIReturnBase : ESIBase, IESIReturnBase, IESIListException, IESISuccess, IESIValidate, IESIEndType
    {
        protected ESIReturnBase() : base() {
            ListException = new List<Exception>();
            EndType = ESIEndType.Default;
            Success = true;
        }

        public List<Exception> ListException { get; private set; }

        public void Validate()
        {
            if (ListException.Count == 0)
                return;

            // Only the first collected exception is thrown; any later ones stay in the list.
            throw ListException[0];
        }

    }

}
