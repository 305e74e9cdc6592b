/*
 * Carries an end type and a success flag, and each new instance starts at ESIEndType.Default and
 * true.
 */
using System;

namespace SyreRia.ESI
{
    [Serializable]
    public abstract class ESIBase
    {
        protected ESIBase()
        {
            EndType = ESIEndType.Default;
            Success = true;
        }

        public ESIEndType EndType { get; set; }
        public bool Success { get; set; }
    }
}
