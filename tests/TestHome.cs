using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test shares the static CaptureSettings store, so they run in one collection, after
    /// HOME and XDG_CONFIG_HOME point at a temporary folder that keeps the INI file out of the
    /// user's home.
    /// </summary>
    public class TestHome : IDisposable
    {
        public TestHome()
        {
            Folder = Path.Combine(Path.GetTempPath(), "capture-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, ".config"));
        }

        public string Folder { get; }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Capture")]
    public class CaptureCollection : ICollectionFixture<TestHome>
    {
    }

    public static class Ui
    {
        /// <summary>
        /// Runs a message loop on form until it closes, or closes it when the time runs out.
        /// </summary>
        public static void Run(Form form, int timeoutMilliseconds = 15000)
        {
            using (var timer = new Timer { Interval = timeoutMilliseconds })
            {
                timer.Tick += (s, e) => form.Close();
                timer.Start();
                Application.Run(form);
            }
        }

        /// <summary>
        /// Calls handle with the first open form of type T, once a message loop (a modal one too)
        /// runs; handle closes it.
        /// </summary>
        public static void WhenOpen<T>(Action<T> handle) where T : Form
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is T found)
                    {
                        timer.Dispose();
                        handle(found);
                        return;
                    }
                }
            };
            timer.Start();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }
    }
}
