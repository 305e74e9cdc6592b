/*
 * Non-generic contracts for end state, success, validation, exception lists and callbacks,
 * combined into the return-value contract and the untyped Execute.
 */
using SyreRia.ESI.Return.Generic;
using System;
using System.Collections.Generic;

namespace SyreRia.ESI.Interface
{
    public interface IESIException
    {
        Exception Exception { get; }
    }

    public interface IESIEndType
    {
        ESIEndType EndType { get; set; }
    }

    public interface IESISuccess
    {
        bool Success { get; set; }
    }

    public interface IESIValidate
    {
        void Validate();

    }

    public interface IESIListException
    {
        List<Exception> ListException { get; }
    }

    /// <summary>
    /// The callback receives the object that holds the exception, not the exception alone.
    /// </summary>
    public interface IESIOnException
    {
        Action<IESIException> OnException { get; set; }
    }

    public interface IESIOnSuccess
    {
        Action<IESIEndType> OnSuccess { get; set; }
    }

    public interface IESIOnFailure
    {
        Action<IESIEndType> OnFailure { get; set; }
    }

    /// <summary>
    /// Lets callers inspect and validate a return without knowing its data type;
    /// IESIExecute.Execute returns this type.
    /// </summary>
    public interface IESIReturnBase : IESIEndType, IESISuccess, IESIValidate
    {
    }

    public interface IESIExecute
    {
        #region Methods
        IESIReturnBase Execute();
        #endregion

    }
}
