/*
 * Six values in the Debuffs namespace, numbered 0 to 5 in declaration order.
 */
namespace Debuffs
{
    public enum AdditionReturnType
    {
        WTF,
        ADDSEPARATE,
        DUNNO,
        THROWAWAY,
        KILLUSBOTH,
        KILLFIRSTADDSECOND
    }
}
