namespace MELMENEX.rcp {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using RCPImage = MELMENEX.rcp.RCPData.RCPImage.RCPImage;

    /// <summary>
    /// Drives the panel simulator beside the program: starts it, tells it each new image file
    /// and the selected device and channel, and ends it. The simulator reads one command a line
    /// from its standard input: "image &lt;file&gt;", "context &lt;device&gt; &lt;channel&gt; &lt;guid&gt;",
    /// "close".
    /// </summary>
    public static class Preview {
        private static Process simulator;

        public static bool IsOpen() {
            return simulator != null && !simulator.HasExited;
        }

        public static void Open(string exe) {
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), exe));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            simulator = Process.Start(startInfo);
        }

        public static void Close() {
            if (IsOpen()) {
                Send("close");
                if (!simulator.WaitForExit(5000)) {
                    simulator.Kill();
                }
            }
            simulator = null;
        }

        public static void NewImage(string file, ref RCPImage.RcpImageInfo info, bool show) {
            Send("image " + file);
        }

        public static void SetContext(int deviceIndex, int channelIndex, ref Guid channelGuid) {
            Send(string.Format("context {0} {1} {2}", deviceIndex, channelIndex, channelGuid));
        }

        private static void Send(string command) {
            if (IsOpen()) {
                simulator.StandardInput.WriteLine(command);
                simulator.StandardInput.Flush();
            }
        }
    }
}
