/*
 * Shares one static IsOffline switch across the process, which the tests toggle.
 */
namespace Dorvitec.Generic
{
    public class GenericObject
    {
        public static bool IsOffline;
    }
}
