/*
 * Holds one static serial connection that is either a .NET SerialPort on a COM port or a Camera
 * Link frame grabber port reached through the clallserial.dll functions, with _serialPort and
 * _serialRef as the state every method shares. GetSerialPorts is called first with an empty array
 * to get a count and then with an array of that size to get names. Connect parses one of those
 * names to open a port, and Disconnect closes it. Read, Write and PureWrite use the COM port when
 * _serialPort is set, else the Camera Link handle, and do nothing when neither is open.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Runtime.InteropServices;

namespace Universal_Camera_Controller
{
    public class SerialData
    {
        // Methods for working with the active port - read, write etc.

        private static SerialPort _serialPort;
        /// <summary>
        /// Zero marks that no Camera Link port is open; Connect, ChangeBaudRate, Disconnect and the
        /// I/O methods all test it.
        /// </summary>
        private static uint _serialRef = 0;

        // Framegrabber access
        [DllImport("clallserial.dll")]
        private static extern Int32 clGetNumPorts(ref uint numPorts);
        [DllImport("clallserial.dll")]
        private static extern Int32 clGetPortInfo(uint serialIndex, byte[] manName, ref uint nameBytes, byte[] portID, ref uint idBytes, ref uint version);
        [DllImport("clallserial.dll")]
        private static extern Int32 clSerialInit(uint ports, ref uint serialRefPtr);
        [DllImport("clallserial.dll")]
        private static extern Int32 clSetBaudRate(uint serialRef, uint baudRate);
        [DllImport("clallserial.dll")]
        private static extern Int32 clFlushPort(uint serialRef);
        [DllImport("clallserial.dll")]
        static extern Int32 clSerialClose(uint serialRef);
        [DllImport("clallserial.dll")]
        private static extern Int32 clGetNumBytesAvail(uint serialRef, ref uint numBytes);
        [DllImport("clallserial.dll")]
        private static extern Int32 clSerialRead(uint serialRef, byte[] buffer, ref uint numBytes, uint timeout);
        [DllImport("clallserial.dll")]
        private static extern Int32 clSerialWrite(uint serialRef, byte[] buffer, ref uint bufferSize, uint timeout);

        // Framegrabber methods

        // Retrieve number of serial ports on the computer, COM and CameraLink
        // ports array items will correspond to SerialPort.GetPortNames() array items
        public static int GetSerialPorts(string[] ports)
        {
            int i;

            // An empty array asks only for the count; a filled call returns -1 instead, so the
            // caller should size the array from the first call. Example: two COM ports and one
            // grabber port give 3, then slots 0 and 1 hold the COM names and slot 2 the Camera
            // Link name.
            if (ports.GetLength(0) == 0)
            {
                // First find COM ports number
                i = 0;
                foreach (string name in SerialPort.GetPortNames())
                    i++;
                
                // Then find frame grabber ports number
                uint frmNum = 0;
                // The DLL result code is ignored here, so the count rests on what frmNum holds
                // after the call.
                clGetNumPorts(ref frmNum);
                return i + (Int32)frmNum;
            }

            i = 0;
            foreach (string name in SerialPort.GetPortNames())
            {
                ports[i] = name;
                i++;
            }

            // Need another string for frame grabber COM ports
            uint numPorts = 0;
            clGetNumPorts(ref numPorts);
            for (uint j = 0; j < numPorts; j++)
            {
                // Name
                byte[] manName = new byte[100];
                // nameBytes goes in as the buffer capacity and is read back as the number of name
                // bytes returned.
                uint nameBytes = 100;

                // Id
                byte[] portID = new byte[100];
                uint idBytes = 100;
                uint version = 0;

                clGetPortInfo(j, manName, ref nameBytes, portID, ref idBytes, ref version);
                
                // Remove last byte
                nameBytes -= 1;

                char[] nameASCII = new char[nameBytes];
                string name = "";

                // Name
                for (int k = 0; k < nameBytes; k++)
                {
                    nameASCII[k] = Convert.ToChar(manName[k]);
                    name += nameASCII[k];
                }

                // Camera Link entries follow the COM entries at index i + j. Connect depends on
                // this exact layout, e.g. j = 3 gives "Camera Link 03, " plus the name.
                ports[i + j] = String.Format("Camera Link {0:00}, {1}", j, name);
            }

            return -1;
        }

        // Open port
        public static bool Connect(string port)
        {
            if (port.Contains("COM"))
            {
                // COM ports open at 19200 baud, 8 data bits, no parity, one stop bit, with 500 ms
                // read and write timeouts.
                _serialPort = new SerialPort(port, 19200, Parity.None, 8, StopBits.One);
                _serialPort.ReadTimeout = 500;
                _serialPort.WriteTimeout = 500;

                try
                {
                    _serialPort.Open();
                }
                catch
                {
                    // Disconnect disposes the port and nulls _serialPort, so later calls do not
                    // try to use it.
                    Disconnect();
                    return false;
                }

                return true;
            }
            else if (port.Contains("Camera Link"))
            {
                // Remove tag
                port = port.Remove(0, 12);
                // Remove text name
                port = port.Remove(2);
                // Example: "Camera Link 03, X" loses its first 12 characters to become "03, X", is
                // cut to "03", and converts to 3.
                uint serialPortNum = Convert.ToUInt32(port);

                // Open serial port
                Int32 res = clSerialInit(serialPortNum, ref _serialRef);
                // A zero handle is treated as failure even when res is non-negative, because zero
                // is the closed marker.
                if ((res < 0) || (_serialRef == 0))
                     return false;

                // Set serial port attributes
                // parameters: 2 - 19200 bps
                res = clSetBaudRate(_serialRef, 2);
                if (res < 0)
                {
                    // The port opened, so it is closed again and no later call uses it.
                    Disconnect();
                    return false;
                }

                return true;
            }

            return false;
        }

        // Change BaudRate
        public static void ChangeBaudRate(uint baudRate = 1)
        {
            // Only 0 and 1 are acted on; any other value leaves the rate unchanged. For Camera
            // Link, codes 16 and 2 are the library's rate codes for those speeds.
            if (_serialPort != null)
            {
                // 0 here is 19200 baud, 1 - 115200 baud
                if (baudRate == 1)
                    _serialPort.BaudRate = 115200;
                else if (baudRate == 0)
                    _serialPort.BaudRate = 19200;
            }
            else if (_serialRef != 0)
            {
                // 0 here is 19200 baud, 1 - 115200 baud
                if (baudRate == 1)
                    clSetBaudRate(_serialRef, 16);
                else if (baudRate == 0)
                    clSetBaudRate(_serialRef, 2);
            }
        }

        // Close port
        public static void Disconnect()
        {
            // With both handles set, only the COM port is closed on this call. Calling with
            // nothing open does nothing.
            if (_serialPort != null)
            {
                _serialPort.Close();
                _serialPort.Dispose();
                _serialPort = null;
            }
            else if (_serialRef != 0)
            {
                clSerialClose(_serialRef);
                _serialRef = 0;
            }
        }

        // Reads data from serial port. First 2 bytes must contain address and length. 
        public static int Read(byte[] response, int sendDBC = 2)
        {
            // The reply must fill the whole buffer. The first sendDBC bytes are sent as the
            // request and then overwritten by the reply. Example: a 6-byte buffer sends 2 bytes
            // and waits for 6.
            int dbc = response.GetLength(0);

            if (_serialPort != null)
            {
                // Clearing both buffers first means BytesToRead counts only bytes that arrive
                // after this request.
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();

                // Send first 2 bytes, address and length
                try
                {
                    _serialPort.Write(response, 0, sendDBC);
                }
                catch
                {
                    return -1;
                }

                // Wait for response in input buffer
                int i = 0;
                // The wait polls at most 100 times with 1 ms sleeps, so the real timeout depends
                // on timer resolution. The return codes are -1 for a failed send, -2 for a timeout
                // and -3 for a failed read.
                while (_serialPort.BytesToRead < dbc)
                {
                    i++;
                    if (i > 100)
                        return -2;
                    Thread.Sleep(1);
                }

                try
                {
                    _serialPort.Read(response, 0, dbc);
                }
                catch
                {
                    return -3;
                }
            }
            else if (_serialRef != 0)
            {
                // This path has no -2 code, because the 1500 ms timeouts are passed to the DLL
                // calls instead.
                clFlushPort(_serialRef);

                uint uiBytes = (uint)sendDBC;

                if (clSerialWrite(_serialRef, response, ref uiBytes, 1500) < 0)
                        return -1;

                // A fixed 10 ms pause separates the send from the read.
                Thread.Sleep(10);

                // Read response data
                uiBytes = (uint)dbc;
                // The byte count the DLL reports is not compared with dbc, so a short reply still
                // returns 0.
                if (clSerialRead(_serialRef, response, ref uiBytes, 1500) < 0)
                    return -3;
            }

            // 0 is also returned when no port is open.
            return 0;
        }

        // Writes data into the port and reads a response of readDbc bytes
        public static int Write(byte[] command, int dbc = 2, int readDbc = 1)
        {
            // The send length and reply length are set separately, and the reply lands at the
            // start of command. Example: dbc = 2 and readDbc = 1 send command[0..1] and put the
            // reply byte in command[0]. Return codes match Read.
            if (_serialPort != null)
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();

                // Send command
                try
                {
                    _serialPort.Write(command, 0, dbc);
                }
                catch
                {
                    return -1;
                }

                // Wait for response in input buffer
                int i = 0;
                while (_serialPort.BytesToRead < readDbc)
                {
                    i++;
                    if (i > 100)
                        return -2;
                    Thread.Sleep(1);
                }

                try
                {
                    _serialPort.Read(command, 0, readDbc);
                }
                catch
                {
                    return -3;
                }
            }
            else if (_serialRef != 0)
            {
                clFlushPort(_serialRef);

                // Send command
                uint uiBytes = (uint)dbc;
                if (clSerialWrite(_serialRef, command, ref uiBytes, 1500) < 0)
                    return -1;

                Thread.Sleep(10);

                // Read response
                uiBytes = (uint)readDbc;
                if (clSerialRead(_serialRef, command, ref uiBytes, 1500) < 0)
                    return -3;
            }

            return 0;
        }
        /// <summary>
        /// Sends without reading any reply. It returns false only when the send fails, and true
        /// even when no port is open.
        /// </summary>
        public static bool PureWrite(byte[] command, int dbc = 2)
        {
            if (_serialPort != null)
            {
                // Any unread reply from an earlier exchange is dropped here.
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();

                // Send command
                try
                {
                    _serialPort.Write(command, 0, dbc);
                }
                catch
                {
                    return false;
                }
            }
            else if (_serialRef != 0)
            {
                clFlushPort(_serialRef);

                // Send command
                uint uiBytes = (uint)dbc;
                if (clSerialWrite(_serialRef, command, ref uiBytes, 1500) < 0)
                    return false;
            }

            return true;
        }
    }
}
