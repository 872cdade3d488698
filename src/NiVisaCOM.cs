/*
 * Talks to instruments over NI-VISA message-based sessions. Connect builds a resource name from
 * the ConnectionParam subtype, opens the session and stores the *IDN? reply in DeviceInfo.
 * WriteString and QueryString then use that session. Both retry on VisaException by calling
 * themselves again with a higher trial count. QueryString holds a one-permit semaphore for the
 * whole exchange. TCPIP replies are gathered over several reads until a newline arrives, while
 * other protocols use a single Query. After DisConnect the session is disposed, so Connect must
 * run again before more I/O.
 */
using System;
using NationalInstruments.VisaNS;
using System.Threading;
using PowerSeries.Common.Logging;
using System.Collections.Generic;
using System.Linq;

namespace AteTest
{
    public class NiVisaCOM : IVisaCommunication
    {
        /// <summary>
        /// Null until Connect runs; each Connect replaces it.
        /// </summary>
        private NationalInstruments.VisaNS.MessageBasedSession mbSession;
        private CommunicatonProtocol _communicationProtocol;
        private bool _isConnected;
        public VisaType VisaType
        {
            get { return VisaType.NIVISA; }
            // The setter ignores its value; the type is always NIVISA.
            set { }
        }

        public Guid DeviceViewId { get; set; }

        /// <summary>
        /// Turns the two-character text sequences backslash-n and backslash-r into real newline and
        /// carriage-return characters.
        /// </summary>
        private string ReplaceCommonEscapeSequences(string s)
        {
            return s.Replace("\\n", "\n").Replace("\\r", "\r");
        }

        /// <summary>
        /// Returns the trimmed identity reply. On VisaException it calls itself with trial + 1;
        /// once trial passes maxTrial (3 by default), it returns an empty string without any I/O.
        /// </summary>
        public string GetDeviceInfoOfConnectedDevice(ConnectionParam connectionParam, int trial = 1, int maxTrial = 3)
        {
            string devInfo = string.Empty;

            if (trial <= maxTrial)
            {
                string strIdenCmd = ReplaceCommonEscapeSequences("*IDN?\n");
                if (connectionParam.IsAddrOneApplicable)
                {
                    // Carriage return (0x0D) becomes the serial read terminator before the
                    // addressed query is sent.
                    if (mbSession is SerialSession)
                        (mbSession as SerialSession).SetAttributeByte(AttributeType.TermChar, 0x0D);

                    // AddressNo 5 gives "*ADR 5;*IDN?\n".
                    strIdenCmd = ReplaceCommonEscapeSequences(string.Format("*ADR {0};*IDN?\n", connectionParam.AddressNo));
                }

                try
                {

                    devInfo = mbSession.Query(strIdenCmd);
                    // An empty reply, or one containing "ok" (case ignored), is not taken as the
                    // identity, and the query is sent once more.
                    if (string.IsNullOrWhiteSpace(devInfo) || devInfo.ToLower().Contains("ok"))
                    {
                        devInfo = mbSession.Query(strIdenCmd); //send second time
                    }
                    trial = maxTrial + 1;
                    devInfo = UtilityProvider.TrimResponse(devInfo);
                    Logger.Log(Logger.LogSeverity.Information, string.Format("*IDN Response :{0}", devInfo));
                   
                    return devInfo;
                }
                catch(VisaException)
                {
                    trial++;
                    devInfo = GetDeviceInfoOfConnectedDevice(connectionParam, trial, maxTrial);
                }
                
            }
            return devInfo;

        }

        /// <summary>
        /// Opens the VISA resource that the parameter names and reads the instrument's identity;
        /// any failure is reported as false and leaves IsConnected unchanged.
        /// </summary>
        public bool Connect(ConnectionParam connectionParam)
        {
            try
            {
                string resourceName = string.Empty;
                if (connectionParam is SerialParams)
                {
                    resourceName = string.Format("ASRL{0}::INSTR", (connectionParam as SerialParams).COMportNo);
                    _communicationProtocol = CommunicatonProtocol.SERIAL;
                }
                else if (connectionParam is GPIBParam)
                {
                    GPIBParam gpibParam = connectionParam as GPIBParam;
                    // BoardId 0 with PrimaryAddress 5 gives "GPIB0::5::INSTR"; a SecondaryAddress
                    // of 2 makes it "GPIB0::5::2::INSTR".
                    string secondaryAddress = gpibParam.SecondaryAddress != 0 ? "::" + gpibParam.SecondaryAddress : string.Empty;
                    resourceName = string.Format("GPIB{0}::{1}{2}::INSTR", gpibParam.BoardId, gpibParam.PrimaryAddress, secondaryAddress);
                    _communicationProtocol = CommunicatonProtocol.GPIB;
                }
                else if (connectionParam is TCPIPParam)
                {
                    TCPIPParam tcpipParam = connectionParam as TCPIPParam;
                    // Uses the raw SOCKET resource form, which is why QueryString reads TCPIP
                    // replies by hand until a newline arrives.
                    resourceName = string.Format("TCPIP::{0}::{1}::SOCKET", tcpipParam.IpAddress, tcpipParam.TcpPortNo);
                    _communicationProtocol = CommunicatonProtocol.TCPIP;
                }
                else if (connectionParam is USBParam)
                {
                    USBParam usbParam = connectionParam as USBParam;
                    resourceName = string.Format("USB{0}::{1}::{2}::{3}::INSTR", usbParam.BoardNo, usbParam.ManufacturerID, usbParam.ModelCode, usbParam.SerialNo);
                    _communicationProtocol = CommunicatonProtocol.USB;
                }

                mbSession = ResourceManager.GetLocalManager().Open(resourceName);
                // The baud rate is applied only after the session is open. This branch is reached
                // only when the session is serial.
                if (mbSession is SerialSession)
                    (mbSession as SerialSession).BaudRate = (connectionParam as SerialParams).BaudRate;

                // If all identity attempts fail, DeviceInfo is empty but the connection still
                // counts as successful.
                DeviceInfo = GetDeviceInfoOfConnectedDevice(connectionParam);
                _isConnected = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears, terminates and disposes the session; any failure is reported as false and leaves
        /// IsConnected unchanged, the session being disposed even then.
        /// </summary>
        public bool DisConnect()
        {
            try
            {
                try
                {
                    mbSession.Clear();
                    mbSession.Terminate();
                }
                finally
                {
                    mbSession.Dispose();
                }
                _isConnected = false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends a newline if absent and waits delayinMilisecond after each write; up to two
        /// attempts on VisaException, and the last one and other exceptions are thrown.
        /// </summary>
        public void WriteString(string command, bool isErrorcheck = false, int delayinMilisecond = 150, int trial = 1)
        {
            string orginalCommand = command;
            // The session always receives a newline-terminated command, while the log shows the
            // caller's text.
            command = command.EndsWith("\n") ? command : command + "\n";

            int maxTrial = 2;
            try
            {                
                if (trial <= maxTrial)
                {
                    mbSession.Write(command);
                    Logger.Log(Logger.LogSeverity.Information, orginalCommand);
                    UtilityProvider.DelayInMiliSecond(delayinMilisecond);
                }
            }
            catch (VisaException)
            {
                // With maxTrial 2, a failure on trial 1 recurses with trial 2, and a failure on
                // trial 2 is rethrown.
                if (trial >= maxTrial)
                    throw;
                trial++;
                // The command passed on already ends in a newline, so no second one is appended.
                WriteString(command, isErrorcheck, delayinMilisecond, trial);

            }
        }

        public string ReadString()
        {
            return mbSession.ReadString();
        }
        /// <summary>
        /// One permit makes each query's write and read happen as a unit between callers of
        /// QueryString.
        /// </summary>
        private readonly SemaphoreSlim _readSemaphore = new SemaphoreSlim(1, 1);

        public string QueryString(string command, bool isErrorcheck = false, int delayinMilisecond = 100, int trial = 1)
        {
            // Acquired before the try block and released in finally, so every exit path gives it
            // back.
            _readSemaphore.Wait();
            string orginalCommand = command;
            command = command.EndsWith("\n") ? command : command + "\n";
            string readValue = string.Empty;
            bool retry = false;
            try
            {
                int maxTrial = 3;
                if (CommunicationProtocol == CommunicatonProtocol.TCPIP)
                {
                    if (trial <= maxTrial)
                    {
                        mbSession.Write(command);
                        readValue = mbSession.ReadString();
                        // Up to ten extra reads are appended until the reply ends with a newline.
                        // Clear then flushes whatever is left in the session.
                        for (int i = 0; i < 10; i++)
                        {
                            if (readValue.EndsWith("\n"))
                                break;
                            else
                                readValue = readValue + mbSession.ReadString();
                        }
                        mbSession.Clear();
                    }
                }
                else
                {
                    if (trial <= maxTrial)
                    {
                        readValue = mbSession.Query(command);
                        // CR and LF are stripped here; the TCPIP path keeps them until
                        // TrimResponse.
                        readValue = readValue.Replace("\n", string.Empty);
                        readValue = readValue.Replace("\r", string.Empty);

                        if (isErrorcheck)
                        {
                            // The error-queue reply is read and thrown away.
                            mbSession.Query("SYST:ERR?\n");
                        }
                    }
                    

                }

                // Also removes quotes and backslashes, on both paths.
                readValue = UtilityProvider.TrimResponse(readValue);

                Logger.Log(Logger.LogSeverity.Information, string.Format("{0} = {1}", orginalCommand, readValue));
            }
            catch (VisaException)
            {
               // Only a flag is set here, so that the finally block releases the semaphore before
               // the recursive call. Waiting on it again while still holding the single permit
               // would block forever. After three failures the fourth call skips all I/O and
               // returns "".
               retry = true;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _readSemaphore.Release();
            }
            if (retry)
            {
                trial++;
                readValue = QueryString(command, isErrorcheck, delayinMilisecond, trial);
            }
            return readValue;
        }

        public bool IsConnected { get { return _isConnected; } }

        public CommunicatonProtocol CommunicationProtocol { get { return _communicationProtocol; } }

        public string DeviceInfo { get; private set; }


        public bool EnableLocalRemote(bool IsRemote)
        {

            try
            {
                // GPIB switches remote and local mode through the REN line. Other transports send
                // SCPI commands, and a write failure rethrown by WriteString becomes false here.
                if (mbSession is GpibSession)
                {
                    if (IsRemote)
                        (mbSession as GpibSession).ControlRen(RenMode.AssertAndAddress);

                    else
                        (mbSession as GpibSession).ControlRen(RenMode.Deassert);
                }
                else
                {
                    if (IsRemote)
                        WriteString("SYST:REM");
                    else
                        WriteString("SYST:LOC");
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }

        public List<string> GetSerialResources()
        {
            ResourceManager rm = ResourceManager.GetLocalManager();
            // "?*" matches every resource, and only names starting with ASRL (case ignored) are
            // kept.
            return rm.FindResources("?*").Where(x => x.ToUpper().StartsWith("ASRL")).ToList();
        }
    }
}
