using System;
using System.Windows.Forms;
using NorviTo.Wrappers;

namespace CaptureExample
{
    /// <summary>
    /// A short host program for the library: one form that captures from a Bae sensor, or from an
    /// e2v sensor when started with the argument "e2v".
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, "Capture Example");
            IXrayWrapper wrapper = args.Length > 0 && args[0] == "e2v" ? (IXrayWrapper)new e2vWrapper() : new BaeWrapper();
            Application.Run(new CaptureForm(wrapper));
        }
    }
}
