using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace RoboSearchY.Tests
{
    /// <summary>
    /// Runs steps one after another from a Windows Forms timer while the code under test holds the
    /// message loop (ShowDialog). A step returns false to be tried again on the next tick. Message
    /// boxes taken are kept in Messages. After a minute, or on an exception, every form is closed.
    /// </summary>
    sealed class UiScript : IDisposable
    {
        readonly Queue<Func<bool>> steps;
        readonly Timer timer = new Timer { Interval = 50 };
        readonly Stopwatch clock = Stopwatch.StartNew();
        public readonly List<string> Messages = new List<string>();
        Exception error;
        bool busy;

        public UiScript(params Func<bool>[] steps)
        {
            this.steps = new Queue<Func<bool>>(steps);
            timer.Tick += Tick;
            timer.Start();
        }

        void Tick(object sender, EventArgs e)
        {
            if (busy || steps.Count == 0) return;
            busy = true;
            try
            {
                if (steps.Peek()()) steps.Dequeue();
                else if (clock.Elapsed > TimeSpan.FromMinutes(1)) throw new TimeoutException(steps.Count + " steps left");
            }
            catch (Exception ex)
            {
                error = ex;
                timer.Stop();
                foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList()) f.Close();
            }
            busy = false;
        }

        /// <summary>Stops the timer; fails when a step threw or was never done.</summary>
        public void Dispose()
        {
            timer.Dispose();
            if (error != null) throw new Exception("UI script failed", error);
            Assert.True(steps.Count == 0, steps.Count + " steps not done");
        }

        public static Form Find(string name)
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Name == name && f.Visible);
        }

        public static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>The text of one column of a grid, row by row.</summary>
        public static string[] Column(DataGridView grid, string name)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[name].Value.ToString()).ToArray();
        }

        /// <summary>Clicks a button once its form is open, after the step returns, as a user would.</summary>
        public static bool Click(string form, string button)
        {
            Form f = Find(form);
            if (f == null) return false;
            Button b = Get<Button>(f, button);
            f.BeginInvoke((Action)b.PerformClick);
            return true;
        }

        /// <summary>Reads the open message box's text into Messages and closes it.</summary>
        public bool TakeMessage()
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
            if (box == null) return false;
            Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            box.Close();
            return true;
        }

        /// <summary>Points the program's database (under ApplicationData) at a fresh folder.</summary>
        public static void FreshDatabase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "robosearchy-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        }
    }
}
