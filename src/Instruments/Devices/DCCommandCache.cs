namespace Instruments.Devices
{
    /// <summary>
    /// Commands of the DC power source, answered from the multi-output command table.
    /// </summary>
    public static class DCCommandCache
    {
        private static readonly MultiOpCommandCache commandCache = new MultiOpCommandCache();

        public static string GetCommand(CommandNames commandName, int ChNo = 1)
        {
            return commandCache.GetCommand(commandName, ChNo);
        }
    }
}
