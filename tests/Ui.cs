using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// One WinForms thread for all tests, with a running message loop, as the host has; message
    /// boxes and other modal dialogs that open on it are closed at once and their texts kept.
    /// </summary>
    static class Ui
    {
        static Form form;
        public static readonly List<string> Dialogs = new List<string>();

        static Ui()
        {
            var ready = new ManualResetEvent(false);
            Form created = null;
            Exception failed = null;
            var thread = new Thread(() =>
            {
                try
                {
                    created = new Form();
                    var handle = created.Handle;
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += (s, e) => CloseDialogs();
                    timer.Start();
                }
                catch (Exception e)
                {
                    failed = e;
                }
                ready.Set();
                if (failed == null) Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            if (failed != null) throw new InvalidOperationException("no WinForms display", failed);
            form = created;
        }

        static void CloseDialogs()
        {
            foreach (Form f in new List<Form>(Forms()))
            {
                // One that a test has answered is closing already.
                if (f.Modal && !(bool)typeof(Form).GetField("closing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f))
                {
                    lock (Dialogs) Dialogs.Add(f.Text + "|" + DialogText(f));
                    f.DialogResult = DialogResult.OK;
                    f.Close();
                }
            }
        }

        static IEnumerable<Form> Forms()
        {
            foreach (Form f in Application.OpenForms) yield return f;
        }

        static string DialogText(Form f)
        {
            var field = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (field != null) return (string)field.GetValue(f);
            // a list dialog: the first cell of each row
            return string.Join(",", f.Controls.OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>()).Select(r => r.Cells[0].Value));
        }

        public static T Run<T>(Func<T> f) { return (T)form.Invoke(f); }

        public static void Run(Action a) { form.Invoke(a); }

        /// <summary>Waits off the UI thread until the condition, checked on the UI thread, holds.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 30000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (Run(condition)) return true;
                Thread.Sleep(50);
            }
            return false;
        }
    }
}
