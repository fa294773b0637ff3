/*
 * Finds a camera on one of the serial ports, reads its 24-bit serial number, and offers to write
 * one if the number reads as zero. It then runs a console menu that either saves the camera's
 * frame and configuration memory to a .bin file or writes such a file back to the camera. Every
 * exchange goes through the static SerialData helpers: Write for commands, whose result is
 * checked, and PureWrite and PureRead for raw data. The shared two-byte SerBuffer1 is reused for
 * each command and its reply. Backup and restore must visit frames and configurations in the same
 * order, because the file holds them back to back after a three-byte serial header. After the
 * probe, any failed Write, PureWrite or PureRead prints an error, waits five seconds and ends the
 * program.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Reflection;

namespace Restore
{
    class Program
    {
        /// <summary>
        /// Runs the whole session in one pass: probe the ports, read or set the serial number, then
        /// loop on the menu until Q or an error ends it.
        /// </summary>
        static void Main(string[] args)
        {
            // Holds each console answer in turn: the set-serial prompt, the typed number, the menu
            // choice and the custom-name prompt all reuse it.
            string IText = "";
            bool connected = false;
            // The cursor is hidden because progress lines are rewritten in place by moving the
            // cursor up one row.
            Console.CursorVisible = false;
            Console.WriteLine("Attempting to connect to camera...");

            string[] portnames = { };
            int portnum;
            // Two-call pattern: the first call, given an empty array, returns the port count,
            // which sizes the array the loop then iterates. The code relies on the second call to
            // fill that array with names.
            portnum = SerialData.GetSerialPorts(portnames);
            portnames = new string[portnum];
            SerialData.GetSerialPorts(portnames);

            foreach (string s in portnames)
            {
                Console.WriteLine("Trying port {0}...", s);
                // Ports are tried in array order, and the first one that opens and answers the
                // probe is kept open for the rest of the session.
                if (SerialData.Connect(s))
                {
                    // The baud rate is changed right after opening and before the probe, so the ZZ
                    // handshake already runs at the changed rate.
                    SerialData.ChangeBaudRate();
                    byte[] SerBuffer = new byte[2] { (byte)'Z', (byte)'Z' };    //Send ZZ to camera
                    SerialData.PureWrite(SerBuffer, 2);                                  //without checksum
                    // Only index 1 of the reply is checked. Pre-setting it to 255 means that a
                    // Read which leaves the buffer unchanged cannot match 'S' (83) by accident.
                    SerBuffer[0] = 0;
                    SerBuffer[1] = 255;   //-1
                    SerialData.Read(SerBuffer);
                    // The first reply byte is ignored. A port counts as the camera only when the
                    // second byte equals 'S'.
                    if (SerBuffer[1] == (byte)'S')
                    {
                        Console.WriteLine("Found camera on port {0}", s);
                        connected = true;
                        break;
                    }
                    // The port is closed before the next one is tried, so at most one port is open
                    // at a time.
                    SerialData.Disconnect();
                    Console.WriteLine("Could not find camera on port {0}", s);
                }
            }

            // Reached with connected still false when no port answered 'S', including when the
            // port list is empty.
            if (!connected)
            {
                Console.WriteLine("Could not find camera.");
                Thread.Sleep(5000);
                return;
            }

            //Get serial number
            Console.WriteLine("Getting camera serial number...");
            // Built from three replies: low byte, then middle byte shifted left 8, then high byte
            // shifted left 16.
            int CamSer = 0;
            byte[] SerBuffer1 = new byte[2];
            // In this command pair, and in every other two-byte command below, the second byte is
            // the bitwise complement of the first (0x3A + 0xC5 = 0xFF).
            SerBuffer1[0] = 0x3A;
            SerBuffer1[1] = 0xC5;

            // Each step of the sequence must succeed before the next is sent. One failure aborts
            // the program after the five-second pause.
            if (!SerialData.Write(SerBuffer1, 2, 1))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x58;
            if (!SerialData.Write(SerBuffer1, 1, 1))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x90;
            if (!SerialData.Write(SerBuffer1, 1, 2))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            // Across the three read sequences that follow, this byte is the only one that differs
            // (0xEC, then 0xDC, then 0xCC). The replies are stored as the low, middle and high
            // serial bytes in that order.
            SerBuffer1[0] = 0xEC;
            if (!SerialData.Write(SerBuffer1, 1, 1))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
        SerBuffer1[0] = 0x92;
            if (!SerialData.Write(SerBuffer1, 1, 2))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x59;
            if (!SerialData.Write(SerBuffer1, 1, 1))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x90;
            if (!SerialData.Write(SerBuffer1, 1, 2))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }

            SerBuffer1[0] = 0xFF;
            if (!SerialData.Write(SerBuffer1, 1, 1))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }

            SerBuffer1[0] = 0x80;
            if (!SerialData.Write(SerBuffer1, 1, 2))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }

            SerBuffer1[0] = 0xFF;
            if (!SerialData.Write(SerBuffer1, 1, 1))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }

            SerBuffer1[0] = 0xB1;
            if (!SerialData.Write(SerBuffer1, 1, 2))
            {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            // After the final step, the byte left in SerBuffer1[1] is taken as the low serial
            // byte. The command bytes only travel in SerBuffer1[0] here.
            CamSer = SerBuffer1[1];
            // Both slots are reset because SerBuffer1[1] now holds the reply just read and would
            // otherwise be sent as part of the next command pair.
            SerBuffer1[0] = 0x3A;
            SerBuffer1[1] = 0xC5;

            if (!SerialData.Write(SerBuffer1, 2, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x58;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x90;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xDC;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x92;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x59;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x90;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xFF;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x80;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xFF;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xB1;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            // The second reply is the middle byte. For example, a reply of 0x30 adds 0x3000 =
            // 12288.
            CamSer += SerBuffer1[1] << 8;

            SerBuffer1[0] = 0x3A;
            SerBuffer1[1] = 0xC5;

            if (!SerialData.Write(SerBuffer1, 2, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x58;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x90;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xCC;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x92;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x59;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x90;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xFF;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0x80;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xFF;
            if (!SerialData.Write(SerBuffer1, 1, 1)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }
            SerBuffer1[0] = 0xB1;
            if (!SerialData.Write(SerBuffer1, 1, 2)) {
                Console.WriteLine("Communication error");
                Thread.Sleep(5000);
                return;
            }


            // Worked case: replies 0x39, 0x30 and 0x00 give 57 + 12288 + 0 = 12345.
            CamSer += SerBuffer1[1] << 16;
            Console.WriteLine("Camera serial number is {0}", CamSer);

            // Zero is treated as unset. An answer other than y, Y, n or N skips both branches and
            // goes straight to the menu with CamSer still 0.
            if (CamSer == 0)
            {
                Console.WriteLine("The serial number of the camera has not been set. Would you like to set it now? (y/n)");
                IText = Console.ReadLine();
                if (IText == "y" || IText == "Y")
                {
                    // The number is asked for again until it reads as one. Only the low 24 bits
                    // are written, so e.g. 16777216 is stored as 0 while the console reports the
                    // typed value.
                    do
                    {
                        Console.WriteLine("Enter serial number");
                        IText = Console.ReadLine();
                    } while (!int.TryParse(IText, out CamSer));
                    Console.WriteLine("Writing serial number {0} to camera...", CamSer);
                    //Write serial number
                    SerBuffer1[0] = 0x3A;
                    SerBuffer1[1] = 0xC5;

                    if (!SerialData.Write(SerBuffer1, 2, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x58;
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x90;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0xE0;
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x90;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    // The cast keeps the low 8 bits. For 12345 (0x3039) this sends 0x39.
                    SerBuffer1[0] = (byte)(CamSer);
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x91;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }

                    SerBuffer1[0] = 0x3A;
                    SerBuffer1[1] = 0xC5;

                    if (!SerialData.Write(SerBuffer1, 2, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x58;
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x90;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0xD0;
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x90;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    // For 12345 the shift gives 0x30, the middle byte.
                    SerBuffer1[0] = (byte)(CamSer>>8);
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x91;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }

                    SerBuffer1[0] = 0x3A;
                    SerBuffer1[1] = 0xC5;

                    if (!SerialData.Write(SerBuffer1, 2, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x58;
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x90;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0xC0;
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x90;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    // For 12345 the shift gives 0x00, the high byte. Bits above 23 are never sent.
                    SerBuffer1[0] = (byte)(CamSer>>16);
                    if (!SerialData.Write(SerBuffer1, 1, 1)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    SerBuffer1[0] = 0x91;
                    if (!SerialData.Write(SerBuffer1, 1, 2)) {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    Console.WriteLine("Finished writing serial number");
                    // The serial number is not read back from the camera after writing. The value
                    // shown is the parsed console input.
                    Console.WriteLine("Camera is serial number {0}", CamSer);
                }
                else if (IText == "n" || IText == "N")
                {
                    // Declining to set the serial number ends the session here, disconnecting
                    // before the pause.
                    Console.WriteLine("Disconnecting...");
                    SerialData.Disconnect();
                    Thread.Sleep(5000);
                    return;
                }
            }

            // Repeats until Q. Any other unrecognised input just redisplays the menu.
            while (true)
            {
                // The text lists only R and Q, but the input "1" is also handled and builds a
                // restore file from the camera.
                Console.WriteLine("\nMain Menu:\nPlease select from the following:\nR-Restore camera to factory defaults\nQ-Quit");
                IText = Console.ReadLine();

                // Recomputed on every pass because the backup branch appends the file name to
                // path. Without the reset, a later restore would search a file path instead of the
                // directory.
                String path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                
                // Backup: writes the serial header, six frames and eight configuration blocks into
                // one .bin file beside the executable.
                if (IText == "1")
                {
                    Console.WriteLine("Do you wish to set a custom name for the restore file? (y/n)");
                    IText = Console.ReadLine();
                    String FName = "";
                    if (IText == "y" || IText == "Y")
                    {
                        Console.WriteLine("Enter file name");
                        FName = Console.ReadLine();
                    }
                    else
                    {
                        // The default name is the decimal serial number, so camera 12345 gets
                        // 12345.bin. This is the name a later restore of that camera matches by
                        // content, not by name.
                        FName = CamSer.ToString();
                    }
                    FName += ".bin";
                    Console.WriteLine("The restore file will be called {0}.\nIt will be located in the same directory as this application.", FName);

                    //Backup restore file
                    Console.WriteLine("Building restore file...");
                    // The custom name is used as typed, with only the .bin suffix added.
                    path = path + @"\" + FName;

                    // FileMode.Create overwrites any existing file of the same name.
                    Stream Sout = new FileStream(path, FileMode.Create);
                    BinaryWriter Bout = new BinaryWriter(Sout);

                    Console.WriteLine("Writing camera serial number to file...");
                    // The header is written high byte first. For 12345 the bytes are 0x00, 0x30,
                    // 0x39, the order the restore branch reads back.
                    Bout.Write((byte)(CamSer >> 16));
                    Bout.Write((byte)(CamSer >> 8));
                    Bout.Write((byte)(CamSer));

                    // Frames 0 and 4 are skipped, so frames 1, 2, 3, 5, 6 and 7 are saved. The
                    // restore loop skips the same two so the file offsets line up. Total file size
                    // is 3 + 6 × 655360 + 8 × 256 = 3934211 bytes.
                    for (int Frame = 0; Frame <8; Frame++)
                    {
                        if (Frame == 0 || Frame == 4) continue;
                        Console.WriteLine("Adding frame {0} data...", Frame);
                        // The read command depends on the frame. Frame 1 gives 0xD1, 0x2E and
                        // frame 7 gives 0xD7, 0x28, still complement pairs.
                        SerBuffer1[0] = (byte)(0xD0 + Frame);
                        SerBuffer1[1] = (byte)(0x2F - Frame);
                        int ChunkSize = 512;
                        byte[] Chunk = new byte[ChunkSize];
                        // Each frame is 655360 bytes, fetched as 655360 / 512 = 1280 chunks.
                        byte[] Data = new byte[655360];
                        int ReadCount = 0;
                        if (!SerialData.Write(SerBuffer1, 2, 1))
                        {
                            Console.WriteLine("Communication error");
                            Thread.Sleep(5000);
                            return;
                        }
                        for (int Counter2 = 0; Counter2 < (655360 / ChunkSize); Counter2++)
                        {
                            // Each PureRead call fills the whole 512-byte chunk buffer, or the
                            // backup stops.
                            if (!SerialData.PureRead(Chunk))
                            {
                                Console.WriteLine("Communication error");
                                Thread.Sleep(5000);
                                return;
                            }
                            int Counter3 = 0;
                            // Copies the chunk to offset Counter2 × 512. For example, chunk 3
                            // lands at bytes 1536 through 2047.
                            for (int Counter = (Counter2 * ChunkSize); Counter < ((Counter2 * ChunkSize) + ChunkSize); Counter++)
                            {
                                Data[Counter] = Chunk[Counter3++];
                            }
                            ReadCount += ChunkSize;
                            // After the first chunk, 512 / 655360 × 100 ≈ 0.078, printed as 0.1%.
                            // The last chunk prints 100.0%.
                            double Progress = ((double)ReadCount / 655360) * 100;
                            // From the second chunk on, the cursor moves up one row so the
                            // percentage overwrites the previous line instead of scrolling.
                            if (ReadCount > ChunkSize)
                            {
                                Console.SetCursorPosition(0, Console.CursorTop - 1);
                            }
                            Console.WriteLine("{0:0.0}%", Progress);
                        }
                        // The frame is only written to the file once all 1280 chunks have arrived,
                        // so a failed read leaves no partial frame for that frame number.
                        for (int Counter = 0; Counter < 655360; Counter++)
                        {
                            Bout.Write(Data[Counter]);
                        }
                    }
                    // All eight configuration blocks, 0 through 7, are saved with none skipped,
                    // each 256 bytes.
                    for (int Config = 0; Config < 8; Config++)
                    {
                        Console.WriteLine("Adding configuration {0} data...", Config);
                        byte[] Data = new byte[256];
                        // Configuration 0 uses 0xC0, 0x3F and configuration 7 uses 0xC7, 0x38.
                        SerBuffer1[0] = (byte)(0xC0 + Config);
                        SerBuffer1[1] = (byte)(0x3F - Config);
                        if (!SerialData.Write(SerBuffer1, 2, 1))
                        {
                            Console.WriteLine("Communication error");
                            Thread.Sleep(5000);
                            return;
                        }
                        if (!SerialData.PureRead(Data))
                        {
                            Console.WriteLine("Communication error");
                            Thread.Sleep(5000);
                            return;
                        }
                        for (int Counter = 0; Counter < 256; Counter++)
                        {
                            Bout.Write(Data[Counter]);
                        }
                    }
                    Console.WriteLine("Completed restore file for camera {0}", CamSer);
                    // The writer is closed before its stream. This branch is the only place the
                    // backup file is closed.
                    Bout.Close();
                    Sout.Close();
                }
                else if (IText == "r" || IText == "R")
                {
                    //Restore
                    Console.WriteLine("Verifying serial number...\nReading serial number from file...");
                    // path is still the executable's directory here, because this pass did not
                    // enter the backup branch.
                    DirectoryInfo DirInfo = new DirectoryInfo(path);
                    // Takes the first *.bin file found next to the executable, whatever its name.
                    // If several exist, the chosen one depends on directory enumeration order. If
                    // none exist, the main menu is shown again.
                    FileInfo[] info = DirInfo.GetFiles("*.bin");
                    if (info.Length == 0)
                    {
                        Console.WriteLine("There is no restore file (*.bin) in the same directory as this application.");
                        continue;
                    }
                    // FileMode.Open requires the file to exist. It was just found by GetFiles.
                    Stream SFile = new FileStream(info[0].FullName, FileMode.Open);
                    BinaryReader Bfile;
                    try
                    {
                        Bfile = new BinaryReader(SFile);
                    }
                    catch
                    {
                        return;
                    }
                    // The serial header is read high byte first, mirroring the backup. The bytes
                    // 0x00, 0x30, 0x39 give 0 + 12288 + 57 = 12345.
                    byte CSer = Bfile.ReadByte();
                    int FilSer = CSer << 16;
                    CSer = Bfile.ReadByte();
                    FilSer += CSer << 8;
                    CSer = Bfile.ReadByte();
                    FilSer += CSer;

                    // A file whose header differs from the connected camera's serial number ends
                    // the program before anything is written to the camera.
                    if (FilSer != CamSer)
                    {
                        Console.WriteLine("The selected file was made for camera {0}; the connected camera is {1}.\nExiting", FilSer, CamSer);
                        Thread.Sleep(5000);
                        return;
                    }
                    Console.WriteLine("Serial number verified");

                    //Restore algorithm
                    Console.WriteLine("Restoring camera to factory default condition...\n");
                    // The frame order and the 0/4 skip match the backup loop, so each 655360-byte
                    // block is read from the offset it was written to.
                    for (int Frame = 0; Frame < 8; Frame++)
                    {
                        if (Frame == 0 || Frame == 4) continue;
                        // The file must contain the full layout. If it is shorter,
                        // BinaryReader.ReadByte throws EndOfStreamException partway through.
                        byte[] Data = new byte[655360];
                        for (int Counter = 0; Counter < 655360; Counter++)
                        {
                            Data[Counter] = Bfile.ReadByte();
                        }
                        Console.WriteLine("Restoring frame {0} data...", Frame);
                        // Restore commands are offset by 8 from the read commands. Frame 1 gives
                        // 0xD9, 0x26 here, versus 0xD1, 0x2E for the backup.
                        SerBuffer1[0] = (byte)(0xD8 + Frame);
                        SerBuffer1[1] = (byte)(0x27 - Frame);
                        if (!SerialData.Write(SerBuffer1, 2, 1))
                        {
                            Console.WriteLine("Communication error");
                            Thread.Sleep(5000);
                            return;
                        }
                        int ProgCount = 0;
                        // The frame is sent as 327680 raw two-byte writes. For example, step 10
                        // sends data bytes 20 and 21.
                        for (int Counter = 0; Counter < 327680; Counter++)
                        {
                            byte[] WriteBuffer = new byte[2];
                            int Counter2 = 0;
                            for (int Counter3 = (Counter * 2); Counter3 < ((Counter * 2) + 2); Counter3++)
                            {
                                WriteBuffer[Counter2] = Data[Counter3];
                                Counter2++;
                            }
                            if (!SerialData.PureWrite(WriteBuffer, 2))
                            {
                                Console.WriteLine("Communication error");
                                Thread.Sleep(5000);
                                return;
                            }
                            ProgCount += 2;

                            // Progress advances 2 bytes per write, so the line is rewritten 327680
                            // times per frame. The first write shows 0.0%.
                            double Progress = ((double)ProgCount / 655360) * 100;
                            if (ProgCount > 2)
                            {
                                Console.SetCursorPosition(0, Console.CursorTop - 1);
                            }
                            Console.WriteLine("{0:0.0}%", Progress);
                        }
                        // After the 655360 data bytes, one more byte is sent raw from SerBuffer1
                        // to close the frame transfer.
                        if (!SerialData.PureWrite(SerBuffer1, 1))
                        {
                            Console.WriteLine("Communication error");
                            Thread.Sleep(5000);
                            return;
                        }
                    }

                    // Configuration blocks follow the frames in the file, in order 0 through 7,
                    // matching the backup loop.
                    for (int Config = 0; Config < 8; Config++)
                    {
                        byte[] Data = new byte[256];
                        for (int Counter = 0; Counter < 256; Counter++)
                        {
                            Data[Counter] = Bfile.ReadByte();
                        }
                        Console.WriteLine("Restoring configuration {0} data...", Config);
                        // Configuration 0 uses 0xC8, 0x37 here, versus 0xC0, 0x3F when reading it.
                        SerBuffer1[0] = (byte)(0xC8 + Config);
                        SerBuffer1[1] = (byte)(0x37 - Config);
                        if (!SerialData.Write(SerBuffer1, 2, 1))
                        {
                            Console.WriteLine("Communication error");
                            Thread.Sleep(5000);
                            return;
                        }
                        // Configuration data goes out one byte per PureWrite call, unlike frames,
                        // which go out two bytes per call.
                        for (int Counter = 0; Counter < 256; Counter++)
                        {
                            byte[] WriteBuffer = new byte[1];
                            WriteBuffer[0] = Data[Counter];
                            if (!SerialData.PureWrite(WriteBuffer, 1))
                            {
                                Console.WriteLine("Communication error");
                                Thread.Sleep(5000);
                                return;
                            }
                        }
                        // As with frames, one trailing byte from SerBuffer1 follows the 256 data
                        // bytes.
                        if (!SerialData.PureWrite(SerBuffer1, 1))
                        {
                            Console.WriteLine("Communication error");
                            Thread.Sleep(5000);
                            return;
                        }
                    }
                    // The file is fully consumed and closed before the save command is sent.
                    Bfile.Close();
                    SFile.Close();
                    Console.WriteLine("Saving data to non-volatile memory...");
                    SerBuffer1[0] = 0x28;    //Save to non-volatile memory
                    SerBuffer1[1] = 0xD7;    //Save to non-volatile memory
                    if (!SerialData.Write(SerBuffer1, 2, 1))
                    {
                        Console.WriteLine("Communication error");
                        Thread.Sleep(5000);
                        return;
                    }
                    // The program waits a fixed 60 seconds after the save command. It does not
                    // poll the camera for completion before reporting success.
                    Thread.Sleep(60000);
                    Console.WriteLine("Finished restoring camera to factory defaults");
                }
                else if (IText == "Q" || IText == "q")
                {
                    // Quitting is the only way out of the loop that reaches the disconnect below;
                    // every other exit returns earlier.
                    break;
                }
            }
            // Reached only after Q. The error paths return without passing through here.
            Console.WriteLine("Disconnecting...");
            SerialData.Disconnect();
            Thread.Sleep(5000);
        }
    }
}
