/*
 * Defines the small sets of choices that instrument settings pick from. OPENCLOSED and PhaseEnum
 * carry explicit numbers (OPEN 0 and CLOSED 1; A 1 to C 3), so their integer casts do not follow
 * declaration order from zero.
 */
namespace AteTest.Instruments.Enums
{
    public enum OPENCLOSED
    {
        OPEN = 0,
        CLOSED = 1
    }

    public enum ACDC
    {
        AC,
        DC
    }

    public enum ONETHREE
    {
        ONE,
        THREE,
        FIX
    }

    public enum INTEXT
    {
        INT,
        EXT
    }

    public enum INTEXTRPV
    {
        INT,
        EXT,
        RPV
    }

    public enum LOWHIGH
    {
        LOW,
        HIGH,
        XV
    }

    public enum PhaseEnum
    {
        A = 1,
        B = 2,
        C = 3
    }

    public enum FREQMODES
    {
        CW,
        FIX,
        SWE,
        LIST
    }
}
