using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Points the clallserial stand-in at a fresh memory folder and the given cameras for one test.
    /// </summary>
    public class StandIn : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "clallserial-" + Guid.NewGuid().ToString("N"));

        public StandIn(string ports = "swir,cnv")
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("CLALLSERIAL_DIR", Folder);
            Environment.SetEnvironmentVariable("CLALLSERIAL_PORTS", ports);
        }

        public string MemoryFile(int port, string kind)
        {
            return Path.Combine(Folder, string.Format("port{0:00}-{1}.mem", port, kind));
        }

        /// <summary>Gives the SWIR camera on port 00 these EPROM bytes.</summary>
        public void SwirEprom(byte[] eprom)
        {
            byte[] memory = new byte[16 + 16 + 16 + 1 + 8 * 256 + 8 * 655360];
            eprom.CopyTo(memory, 0);
            File.WriteAllBytes(MemoryFile(0, "swir"), memory);
        }

        public void Unplug(int port)
        {
            File.WriteAllText(Path.Combine(Folder, string.Format("port{0:00}.unplugged", port)), "");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Each test of the forms program starts from the settings of a first start, with a stand-in
    /// of its own.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected readonly StandIn standIn;

        protected FormTest(string ports = "swir,cnv")
        {
            standIn = new StandIn(ports);
            App.ResetSettings();
        }

        public void Dispose()
        {
            standIn.Dispose();
        }
    }
}
