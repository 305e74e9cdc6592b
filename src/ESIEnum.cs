/*
 * End kinds of an execution and the two scope roles.
 */
namespace SyreRia.ESI
{
    public enum ESIEndType
    {
        Default = 0,
        Scope = 1,
        Execution = 2
    }

    internal enum ESIScopeType
    {
        Master = 0,
        Load = 1
    }
}
