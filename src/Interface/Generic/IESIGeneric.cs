/*
 * Generic contracts over a data type: small capability interfaces combined into the configuration
 * interface each step kind receives, plus the typed Execute contract.
 */
using SyreRia.ESI.Return.Generic;

namespace SyreRia.ESI.Interface.Generic
{
    public interface IESIData<TData>
    {
        TData Data { get; }
    }

    public interface IESILoadScope<TData>
    {
        void LoadScope(System.Action<SyreRia.ESI.Instance.Generic.ESIInstanceBase<TData>> esiAction);
    }

    public interface IESILoadData<TData>
    {
        void LoadData(TData data);
    }

    /// <summary>
    /// Only business configurations get both success and failure callbacks. Repositories get only
    /// the exception callback, and controllers get none.
    /// </summary>
    public interface IESIConfigurationBusiness<TData> : IESIData<TData>, IESILoadData<TData>, IESIEndType, IESISuccess,
        IESIOnSuccess, IESIOnFailure, IESIOnException
    {
    }

    public interface IESIConfigurationRepository<TData> : IESIData<TData>, IESILoadData<TData>, IESIEndType, IESISuccess,
        IESIOnException
    {
    }

    public interface IESIConfigurationController<TData> : IESIData<TData>, IESILoadData<TData>, IESILoadScope<TData>
    {
    }

    public interface IESIExecute<TData>
    {
        #region Methods
        ESIReturn<TData> Execute();
        #endregion
    }

}
