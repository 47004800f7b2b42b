using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono: the tests share one UI, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Answers the dialogs that the code under test opens: every form that becomes visible while
    /// the action runs (other than those open before it) is handed to answer, once.
    /// </summary>
    public static class TestUi
    {
        public static List<Form> Answer(Func<Form, bool> answer, Action action)
        {
            var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var answered = new List<Form>();
            using (var timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (before.Contains(form) || answered.Contains(form) || !form.Visible) continue;
                        answered.Add(form);
                        if (!answer(form)) form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return answered;
        }

        /// <summary>all texts of a form's controls, for finding a message box's text</summary>
        public static string Texts(Control control)
        {
            return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(Texts));
        }

        /// <summary>processes window messages until the condition holds or the time is up</summary>
        public static void Pump(Func<bool> until, int milliseconds = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
