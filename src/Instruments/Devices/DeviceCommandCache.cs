namespace Instruments.Devices
{
    /// <summary>
    /// Maps command names to instrument command strings for one device family; GetCommand and
    /// GetCommandBySCPI work as a pair, so a string returned by one should resolve back through the
    /// other.
    /// </summary>
    public abstract class DeviceCommandCache
    {
        /// <summary>
        /// Get a command string.
        /// </summary>
        /// <param name="commandName"> Name of the command </param>
        /// <param name="ChNo"> Index of the channel</param>
        /// <returns> Command string ready to be sent to an appropriate resource </returns>
        public abstract string GetCommand(CommandNames commandName, int ChNo = 1);
        /// <summary>
        /// Returns the command name corresponding to the scpi string passed
        /// </summary>
        /// <param name="scpiCmd">valid scpi command</param>
        /// <returns>enum of the command</returns>
        public abstract CommandNames GetCommandBySCPI(string scpiCmd);
    }
}
