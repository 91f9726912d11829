using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRDExporter.Tests
{
    /// <summary>
    /// Answers the windows that a job opens, in turn, as a user would, while the job runs.
    /// </summary>
    static class Ui
    {
        public static void Run(Action job, params Func<Form, bool>[] answers)
        {
            Assert.Equal(0, Answer(job, answers));
        }

        /// <summary>
        /// Shows the dialog, runs the script in it once it is up, then closes it if it is still open.
        /// </summary>
        public static void Show(Form dialog, Action script, params Func<Form, bool>[] answers)
        {
            ExceptionDispatchInfo error = null;
            Func<Form, bool> start = form =>
            {
                if (form != dialog)
                    return false;
                dialog.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        script();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    if (dialog.Visible)
                        dialog.Close();
                }));
                return true;
            };
            int left = Answer(() => dialog.ShowDialog(), new[] { start }.Concat(answers).ToArray());
            if (error != null)
                error.Throw();
            Assert.Equal(0, left);
        }

        /// <summary>
        /// Runs the job while the answers are given in turn, and tells how many were not needed.
        /// </summary>
        public static int Answer(Action job, Func<Form, bool>[] answers)
        {
            var steps = new Queue<Func<Form, bool>>(answers);
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (steps.Count > 0 && form.Visible && !seen.Contains(form) && steps.Peek()(form))
                    {
                        seen.Add(form);
                        steps.Dequeue();
                    }
                }
            };
            timer.Start();
            try
            {
                job();
            }
            finally
            {
                timer.Stop();
            }
            return steps.Count;
        }

        /// <summary>
        /// The text of a message box (its own fields hold it).
        /// </summary>
        public static string Text(Form form)
        {
            return form.Text + "\n" + string.Join("\n", form.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string))
                .Select(f => (string)f.GetValue(form)));
        }

        /// <summary>
        /// Answers a message box that says the given text.
        /// </summary>
        public static Func<Form, bool> Message(string text, DialogResult answer = DialogResult.OK)
        {
            return form =>
            {
                if (!(form.GetType().Name == "MessageBoxForm" && Text(form).Contains(text)))
                    return false;
                form.DialogResult = answer;
                return true;
            };
        }

        /// <summary>
        /// Answers an open-file dialog with the given file.
        /// </summary>
        public static Func<Form, bool> OpenFile(string path)
        {
            return form =>
            {
                Button open = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Open");
                if (open == null)
                    return false;
                form.Controls.Cast<Control>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
                form.BeginInvoke((Action)open.PerformClick);
                return true;
            };
        }

        /// <summary>
        /// Answers a form of the given type by running the script in it.
        /// </summary>
        public static Func<Form, bool> Form<T>(Action<T> script) where T : Form
        {
            return form =>
            {
                if (!(form is T))
                    return false;
                form.BeginInvoke((Action)(() => script((T)form)));
                return true;
            };
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Press(Control parent, string name)
        {
            Find<Button>(parent, name).PerformClick();
        }
    }
}
