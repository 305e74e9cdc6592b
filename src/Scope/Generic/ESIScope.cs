/*
 * Concrete scope with no additions to ESIScopeBase.
 */
namespace SyreRia.ESI.Scope.Generic
{
    internal class ESIScope<TData> : ESIScopeBase<TData>
    {
    }
}
