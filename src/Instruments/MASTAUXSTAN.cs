/*
 * Lists three values, MAST, AUX and STAN, numbered 0 to 2 by order.
 */
namespace AteTest.Instruments
{
    public enum MASTAUXSTAN
    {
        MAST,
        AUX,
        STAN
    }
}
