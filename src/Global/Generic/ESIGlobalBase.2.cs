/*
 * Adds a per-closed-type singleton to ESIGlobalBase. Instance builds TInstance with its
 * parameterless constructor on first read. Finalise disposes the instance and forgets it, so the
 * next read creates a fresh one with a new parameter.
 */
namespace SyreRia.ESI.Global.Generic
{
    public abstract class ESIGlobalBase<TData, TInstance> : ESIGlobalBase<TData> where TInstance : ESIGlobalBase<TData>, new()
    {
        private static TInstance _instance;

        protected ESIGlobalBase()
        {
        }

        protected ESIGlobalBase(TData data) : base(data)
        {
        }

        #region Property

        public static TInstance Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TInstance();
                }

                return _instance;
            }
        }

        #endregion Property

        #region Method

        public static void Finalise()
        {
            _instance?.Dispose();
            _instance = null;
        }

        #endregion Method
    }
}
