/*
 * Declares an empty class that carries no data or behaviour.
 */
namespace AteTest.Classes
{
    public class CalCofficients
    {
    }
}
