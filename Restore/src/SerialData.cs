/*
 * Sends and receives bytes over one serial link at a time, either a .NET SerialPort for names
 * containing "COM" or the clallserial.dll Camera Link serial API for names containing "Camera
 * Link". Connect chooses the path and sets either _serialPort or _serialRef. The other I/O methods
 * test _serialPort first and fall back to _serialRef, and this static state is shared by all
 * callers. GetSerialPorts is called twice: first with an empty array to get a count, then with an
 * array of that size to fill in the names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

namespace Restore
{
	public class SerialData
	{
		#region DLLImports
		[DllImport("clallserial.dll", EntryPoint = "clGetNumPorts", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clGetNumPorts(ref UInt32 numPorts);
		[DllImport("clallserial.dll", EntryPoint = "clGetPortInfo", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clGetPortInfo(UInt32 serialIndex, byte[] manName, ref UInt32 nameBytes, byte[] portID, ref UInt32 idBytes, ref UInt32 version);
		[DllImport("clallserial.dll", EntryPoint = "clSerialInit", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clSerialInit(UInt32 ports, ref UInt32	serialRefPtr);
		[DllImport("clallserial.dll", EntryPoint = "clSetBaudRate", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clSetBaudRate(UInt32 serialRef, UInt32 baudRate);
		[DllImport("clallserial.dll", EntryPoint = "clFlushPort", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clFlushPort(UInt32 serialRef);
		[DllImport("clallserial.dll", EntryPoint = "clSerialClose", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clSerialClose(UInt32 serialRef);
		[DllImport("clallserial.dll", EntryPoint = "clGetNumBytesAvail", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clGetNumBytesAvail(UInt32 serialRef, ref UInt32 numBytes);
		[DllImport("clallserial.dll", EntryPoint = "clSerialRead", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clSerialRead(UInt32 serialRef, byte[] buffer, ref UInt32 numBytes, UInt32 timeout);
		[DllImport("clallserial.dll", EntryPoint = "clSerialWrite", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		private static extern int clSerialWrite(UInt32 serialRef, byte[] buffer, ref UInt32 bufferSize, UInt32 timeout);
		#endregion
		private static SerialPort _serialPort;
		/// <summary>
		/// Zero means no Camera Link session is open; Connect sets it through clSerialInit and
		/// Disconnect resets it to zero.
		/// </summary>
		private static UInt32 _serialRef = 0;

		/// <summary>
		/// With an empty array it returns the COM name count plus the DLL's port count. Otherwise
		/// it writes COM names from index 0, then Camera Link entries after them, and returns -1,
		/// not a count. Example: 2 COM ports and 1 Camera Link port give 3 on the first call, then
		/// ports[2] = "Camera Link 00, name".
		/// </summary>
		public static int GetSerialPorts(string[] ports)
		{
			if (ports.GetLength(0) == 0)
			{
				int count = 0;

				foreach (string s in SerialPort.GetPortNames())
				{
					count++;
				}

				UInt32 numPorts = 0;
				clGetNumPorts(ref numPorts);
				count += (int)numPorts;
				return count;
			}

			UInt32 i = 0;
			foreach (string s in SerialPort.GetPortNames())
			{
				ports[i] = s;
				i++;
			}

			UInt32 count2 = 0;
			clGetNumPorts(ref count2);
			for (UInt32 j = 0; j < count2; j++)
			{
				byte[] manName = new byte[100];
				UInt32 nameBytes = 100;
				byte[] id = new byte[100];
				UInt32 idBytes = 100;
				UInt32 version = 0;
				clGetPortInfo(j, manName, ref nameBytes, id, ref idBytes, ref version);
				nameBytes = nameBytes - 1; //strip CR

				char[] nameASCII = new char[nameBytes];
				string msg = "";
				// Each byte becomes one char, so the name is read as single-byte text.
				for (int k = 0; k < nameBytes; k++)
				{
					nameASCII[k] = Convert.ToChar(manName[k]);
					msg = String.Concat(msg, nameASCII[k]);
				}

				// {0:00} pads the index to two digits, which Connect relies on when it keeps
				// exactly two characters after the prefix.
				ports[i + j] = String.Format("Camera Link {0:00}, {1}", j, msg);
			}

			return -1;
		}
		/// <summary>
		/// The COM path returns early, so the DLL call runs only when no SerialPort is open. The
		/// COM rate goes from 19200 to 115200.
		/// </summary>
		public static void ChangeBaudRate()
		{
			if (_serialPort != null)
			{
				_serialPort.BaudRate = 115200;
				return;
			}

			if (_serialRef != 0)
			{
				clSetBaudRate(_serialRef, 16);
			}
		}
		public static bool Connect(string port)
		{
			if (port.Contains("COM"))
			{
				// The port is opened at 19200 baud, 8 data bits, no parity and one stop bit, with
				// 500 ms read and write timeouts.
				_serialPort = new SerialPort(port, 19200, Parity.None, 8, StopBits.One);
				_serialPort.ReadTimeout = 500;
				_serialPort.WriteTimeout = 500;

				try { _serialPort.Open(); }
				catch { Disconnect(); return false; }

				return true;
			}

			// A name that is neither "COM" nor "Camera Link" (such as /dev/ttyS0) is no port here.
			if (!port.Contains("Camera Link"))
			{
				return false;
			}

			// Trace: "Camera Link 03, name" becomes "03, name" here, then "03" on the next line,
			// which parses to 3.
			port = port.Remove(0, 12); //clear phrase "Camera Link "
			port = port.Remove(2);	//leave only a number representing camera link port
			UInt32 p = Convert.ToUInt32(port);
			int r = clSerialInit(p, ref _serialRef);

			if (r < 0 || _serialRef == 0)
			{
				return false;
			}
			
			// If setting the rate fails, the session already opened by clSerialInit is closed
			// again before returning false.
			r = clSetBaudRate(_serialRef, 2);
			
			if (r < 0)
			{
				Disconnect();
				return false;
			}

			return true;
		}
		/// <summary>
		/// When _serialPort is set, only it is closed and _serialRef is left untouched.
		/// </summary>
		public static void Disconnect()
		{
			if (_serialPort != null)
			{
				_serialPort.Close();
				_serialPort.Dispose();
				_serialPort = null;
				return;
			}

			if (_serialRef != 0)
			{
				clSerialClose(_serialRef);
				_serialRef = 0;
			}
		}
		/// <summary>
		/// The buffer holds the command and receives the reply. On COM only its first 2 bytes are
		/// sent. The method then polls about 100 times at 1 ms or more each, waiting for a full
		/// buffer of reply bytes. On Camera Link the whole buffer is sent. If no link is open, it
		/// returns true.
		/// </summary>
		public static bool Read(byte[] response)
		{
			int buffsize = response.GetLength(0);

			if (_serialPort != null)
			{
				_serialPort.DiscardInBuffer();
				_serialPort.DiscardOutBuffer();

				try { _serialPort.Write(response, 0, 2); }
				catch { return false; }

				int count = 0;
				while (_serialPort.BytesToRead < buffsize)
				{
					count++;

					if (count > 100)
					{
						return false;
					}

					Thread.Sleep(1);
				}

				try { _serialPort.Read(response, 0, buffsize); }
				catch { return false; }
			}
			else if (_serialRef != 0)
			{
				clFlushPort(_serialRef);

				UInt32 cNumBytes = (UInt32)buffsize;

				if (clSerialWrite(_serialRef, response, ref cNumBytes, 1500) < 0)
				{
					return false;
				}

				// This 10 ms pause separates the write from the read on the DLL path.
				Thread.Sleep(10);

				cNumBytes = (UInt32)buffsize;

				if (clSerialRead(_serialRef, response, ref cNumBytes, 1500) < 0)
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// It only waits for and reads a full buffer, using the same polling limit as Read, and
		/// sends nothing first.
		/// </summary>
		public static bool PureRead(byte[] response)
		{
			int buffsize = response.GetLength(0);

			if (_serialPort != null)
			{
				int count = 0;

				while (_serialPort.BytesToRead < buffsize)
				{
					count++;

					if (count > 100)
					{
						return false;
					}

					Thread.Sleep(1);
				}

				try { _serialPort.Read(response, 0, buffsize); }
				catch { return false; }
			}
			else if (_serialRef != 0)
			{
				UInt32 cNumBytes = (UInt32)buffsize;
				
				if (clSerialRead(_serialRef, response, ref cNumBytes, 1500) < 0)
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Sends dbc bytes, then reads readDbc reply bytes over the start of command. With the
		/// defaults, 2 bytes go out and the 1-byte reply lands in command[0].
		/// </summary>
		public static bool Write(byte[] command, int dbc = 2, int readDbc = 1)
		{
			if (_serialPort != null)
			{
				_serialPort.DiscardInBuffer();
				_serialPort.DiscardOutBuffer();

				try { _serialPort.Write(command, 0, dbc); }
				catch { return false; }

				int count = 0;
				while (_serialPort.BytesToRead < readDbc)
				{
					count++;

					if (count > 100)
					{
						return false;
					}

					Thread.Sleep(1);
				}

				try { _serialPort.Read(command, 0, readDbc); }
				catch { return false; }
			}
			else if (_serialRef != 0)
			{
				clFlushPort(_serialRef);

				UInt32 cNumBytes = (UInt32)dbc; 
				
				if (clSerialWrite(_serialRef, command, ref cNumBytes, 1500) < 0)
				{
					return false;
				}

				Thread.Sleep(10);

				cNumBytes = (UInt32)readDbc;

				if (clSerialRead(_serialRef, command, ref cNumBytes, 1500) < 0)
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Sends dbc bytes and waits for no reply. On COM, pending input and output are discarded
		/// first.
		/// </summary>
		public static bool PureWrite(byte[] command, int dbc = 2)
		{
			if (_serialPort != null)
			{
				_serialPort.DiscardInBuffer();
				_serialPort.DiscardOutBuffer();

				try { _serialPort.Write(command, 0, dbc); }
				catch { return false; }
			}
			else if (_serialRef != 0)
			{
				clFlushPort(_serialRef);

				UInt32 cNumBytes = (UInt32)dbc;
				
				if (clSerialWrite(_serialRef, command, ref cNumBytes, 1500) < 0)
				{
					return false;
				}
				
			}

			return true;
		}
	}
}
