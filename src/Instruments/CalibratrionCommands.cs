/*
 * Declares an empty class with no members or behaviour.
 */
namespace AteTest.Instruments
{
    public class CalibratrionCommands
    {
    }
}
