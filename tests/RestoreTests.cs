/*
 * Runs the console Restore program in-process against a StandIn with one SWIR camera, checking its
 * printed output. Answers to its prompts go in through a redirected console. The tests also check
 * the camera's memory file and the restore files the program writes. Run calls the entry point and
 * then disconnects the static port, so each run can connect again. Restore files are deleted
 * before and after each test, since the program reads and writes them beside its executable. A
 * restore file holds three serial bytes, six 655360-byte frames and eight 256-byte configs, in
 * that order.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    [Collection("serial")]
    public class RestoreTests : IDisposable
    {
        static readonly string ExeFolder = Path.GetDirectoryName(typeof(Restore.SerialData).Assembly.Location);
        // Offsets in the SWIR stand-in's memory file: EPROM, registers, bank, gain, configs, frames.
        const int ConfigOffset = 16 + 16 + 16 + 1;
        /// <summary>
        /// ConfigOffset is 49 and FrameOffset is 49 + 2048 = 2097; camera frame k starts at 2097 +
        /// k * 655360.
        /// </summary>
        const int FrameOffset = ConfigOffset + 8 * 256;

        /// <summary>
        /// A field initializer runs before the constructor, so each test gets a fresh memory folder
        /// with one SWIR camera on port 00.
        /// </summary>
        readonly StandIn standIn = new StandIn("swir");

        public RestoreTests()
        {
            DeleteRestoreFiles();
        }

        public void Dispose()
        {
            DeleteRestoreFiles();
            standIn.Dispose();
        }

        static void DeleteRestoreFiles()
        {
            // The refusal path leaves its file open until the stream is collected.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            foreach (string file in Directory.GetFiles(ExeFolder, "*.bin"))
                File.Delete(file);
        }

        /// <summary>Runs Restore's Main with the given console input; returns what it printed.</summary>
        static string Run(string input)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                // Main's string array is wrapped in an object array because Invoke spreads that
                // array over Main's parameters.
                typeof(Restore.SerialData).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
                // The port closes when the program's process ends, as on the refusal path.
                Restore.SerialData.Disconnect();
            }
            return output.ToString();
        }

        void SetSerial(int serial)
        {
            // "y" accepts the offer to set the serial number, then the number is typed and Q
            // leaves the main menu.
            string output = Run(string.Format("y\n{0}\nQ\n", serial));
            Assert.Contains("Finished writing serial number", output);
        }

        [Fact]
        public void ConnectRefusesAPortThatIsNeitherComNorCameraLink()
        {
            Assert.False(Restore.SerialData.Connect("/dev/ttyS0"));
        }

        [Fact]
        public void FindsTheCameraAndQuits()
        {
            // "n" declines setting the unset serial number; the program then stops before its main
            // menu.
            string output = Run("n\n");
            Assert.Contains("Found camera on port Camera Link 00, SWIR camera stand-in", output);

            SetSerial(7);
            output = Run("Q\n");
            Assert.Contains("Main Menu:", output);
            // Carriage returns are stripped, so the check holds whatever line ending the console
            // writer uses.
            Assert.EndsWith("Disconnecting...\n", output.Replace("\r", ""));
        }

        [Fact]
        public void SaysSoWhenNoCameraAnswers()
        {
            // No camera answers on this run, so the program reports the failed port and gives up;
            // empty input is enough.
            Environment.SetEnvironmentVariable("CLALLSERIAL_PORTS", "none");
            string output = Run("");
            Assert.Contains("Could not find camera on port Camera Link 00", output);
            Assert.Contains("Could not find camera.", output);
        }

        [Fact]
        public void SetsAnUnsetSerialNumberAndReadsItOnTheNextStart()
        {
            string output = Run("n\n");
            Assert.Contains("Camera serial number is 0", output);
            Assert.Contains("Would you like to set it now?", output);
            Assert.DoesNotContain("Main Menu:", output);

            SetSerial(0x12345);
            output = Run("Q\n");
            // 0x12345 is 74565, read back from the camera on the second start.
            Assert.Contains("Camera serial number is 74565", output);
            Assert.DoesNotContain("Would you like to set it now?", output);
        }

        [Fact]
        public void BuildsTheRestoreFileFromTheCamera()
        {
            // 0x010203 is 66051, which names the restore file and gives its leading bytes 1, 2, 3.
            SetSerial(0x010203);
            byte[] memory = File.ReadAllBytes(standIn.MemoryFile(0, "swir"));
            // Marks byte 5 of camera frame 1 and the last byte of config 7. Frame 1 is the first
            // frame in the file, so the marks land at file[3 + 5] and at the file's last byte.
            memory[FrameOffset + 1 * 655360 + 5] = 0xAB;
            memory[ConfigOffset + 7 * 256 + 255] = 0xCD;
            File.WriteAllBytes(standIn.MemoryFile(0, "swir"), memory);

            string output = Run("1\nn\nQ\n");

            Assert.Contains("Completed restore file for camera 66051", output);
            byte[] file = File.ReadAllBytes(Path.Combine(ExeFolder, "66051.bin"));
            // 3 + 6 * 655360 + 8 * 256 = 3934211: the serial, six frames and eight configs.
            Assert.Equal(3934211, file.Length);
            Assert.Equal(new byte[] { 1, 2, 3 }, file.Take(3));
            Assert.Equal(0xAB, file[3 + 5]);
            Assert.Equal(0xCD, file[file.Length - 1]);
        }

        [Fact]
        public void RestoresTheCameraFromAFileForItsSerialOnly()
        {
            SetSerial(500);
            Assert.Contains("There is no restore file (*.bin)", Run("R\nQ\n"));

            byte[] file = new byte[3934211];
            for (int i = 3; i < file.Length; i++)
                file[i] = (byte)(i * 7);
            // 500 is 0x0001F4, stored high byte first.
            file[0] = 0; file[1] = 1; file[2] = 0xF4;    // serial 500
            File.WriteAllBytes(Path.Combine(ExeFolder, "backup.bin"), file);

            string output = Run("R\nQ\n");

            Assert.Contains("Finished restoring camera to factory defaults", output);
            byte[] memory = File.ReadAllBytes(standIn.MemoryFile(0, "swir"));
            // The file's six frames go back to camera frames 1, 2, 3, 5, 6 and 7 in that order;
            // frames 0 and 4 are not in the file.
            int[] frames = { 1, 2, 3, 5, 6, 7 };
            for (int k = 0; k < frames.Length; k++)
                Assert.True(memory.Skip(FrameOffset + frames[k] * 655360).Take(655360).SequenceEqual(file.Skip(3 + k * 655360).Take(655360)), "frame " + frames[k]);
            // The configs follow the frames, at 3 + 6 * 655360 = 3932163.
            Assert.True(memory.Skip(ConfigOffset).Take(8 * 256).SequenceEqual(file.Skip(3932163)));

            // Removes backup.bin, so the next run finds only the file for serial 501, which the
            // program refuses for camera 500.
            DeleteRestoreFiles();
            file[2] = 0xF5;
            File.WriteAllBytes(Path.Combine(ExeFolder, "other.bin"), file);
            Assert.Contains("The selected file was made for camera 501; the connected camera is 500.", Run("R\n"));
        }
    }
}
