using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Answers the dialogs that open while it lives, as a user would: a form that a rule claims is
    /// handed to that rule on its own thread, any message box is answered with MessageAnswer, and
    /// every message box's text is recorded.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly List<Func<Form, bool>> rules = new List<Func<Form, bool>>();
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly Thread poller;
        private volatile bool stop;

        public readonly List<string> Messages = new List<string>();
        public DialogResult MessageAnswer = DialogResult.Yes;

        public Dialogs(params Func<Form, bool>[] rules)
        {
            this.rules.AddRange(rules);
            poller = new Thread(Poll) { IsBackground = true };
            poller.Start();
        }

        /// <summary>Either add-in's activation form: the user tries a key, then closes it.</summary>
        public static bool TryKeyThenClose(Form form)
        {
            if (form.GetType().Name != "ActivationForm")
                return false;
            var fields = BindingFlags.NonPublic | BindingFlags.Instance;
            ((TextBox)form.GetType().GetField("txtKey", fields).GetValue(form)).Text = "ABCDE-FGHIJ-KLMNO";
            ((Button)form.GetType().GetField("btnActivate", fields).GetValue(form)).PerformClick();
            form.Close();
            return true;
        }

        public static string MessageText(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? null : (string)field.GetValue(form);
        }

        private void Poll()
        {
            while (!stop)
            {
                Thread.Sleep(50);
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (var form in forms)
                {
                    if (!form.Visible || !form.IsHandleCreated || !seen.Add(form))
                        continue;
                    var text = MessageText(form);
                    if (text != null)
                    {
                        lock (Messages) Messages.Add(text);
                        form.BeginInvoke((Action)(() => form.DialogResult = MessageAnswer));
                        continue;
                    }
                    var target = form;
                    target.BeginInvoke((Action)(() =>
                    {
                        if (!rules.Any(rule => rule(target)))
                            target.Close();
                    }));
                }
            }
        }

        public void Dispose()
        {
            stop = true;
            poller.Join();
        }
    }
}
