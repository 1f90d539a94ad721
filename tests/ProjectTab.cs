using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.Gui;
using TabControl = Zennorio.Gui.TabControl;
using TabPage = Zennorio.Gui.TabPage;

namespace Zennorio.Tests
{
    /// <summary>
    /// A shown window holding one new project tab, as the main window holds it. Each modal dialog that opens is
    /// handed to the next handler in <see cref="Dialogs"/>; with none left it is closed with Cancel. The captions of
    /// all dialogs are recorded.
    /// </summary>
    class ProjectTab : IDisposable
    {
        public readonly Form Form = new Form { Size = new Size(1280, 900) };
        public readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
        public readonly List<string> Captions = new List<string>();
        public readonly Queue<Action<Form>> Dialogs = new Queue<Action<Form>>();
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 100 };
        public readonly ProjectController Project;

        public ProjectTab()
        {
            Form.Controls.Add(Tabs);
            Form.Show();
            answerer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Modal && !seen.Contains(f)).ToArray())
                {
                    seen.Add(dialog);
                    Captions.Add(dialog.Text);
                    // answered from the dialog's own loop, not inside this tick: Mono holds the
                    // timer while its tick runs, so a dialog opened by the answer would wait forever
                    if (Dialogs.Count > 0)
                    {
                        var answer = Dialogs.Dequeue();
                        dialog.BeginInvoke(new Action(() => answer(dialog)));
                    }
                    else
                        dialog.DialogResult = DialogResult.Cancel;
                }
            };
            answerer.Start();

            var page = new TabPage();
            Project = ProjectController.New__UIThread(TestApp.Registry, page);
            Tabs.TabPages.Add(page);
            Tabs.SelectedTab = page;
            page.RaiseAddedToTabControl();
            Pump(200);
        }

        public ProjectPanel Panels => Ui.Field<ProjectPanel>(Project, "gui");
        public TreeContent Tree => (TreeContent)Project.Content.Find("Tree");

        public void Pump(int milliseconds) => Ui.Pump(milliseconds);

        public virtual void Dispose()
        {
            foreach (TabPage page in Tabs.TabPages.Cast<TabPage>().ToArray())
            {
                Dialogs.Clear();
                Dialogs.Enqueue(dialog => dialog.DialogResult = DialogResult.No);
                page.Close(true, out _);
            }
            Pump(200);
            answerer.Dispose();
            Form.Dispose();
        }
    }

    /// <summary>Reaching the controls of a form or panel as a user reaches them.</summary>
    static class Ui
    {
        // The window's messages handled for the given time, as the program's loop would.
        public static void Pump(int milliseconds)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void Click(object owner, string buttonField) => Field<Button>(owner, buttonField).PerformClick();

        public static T Controls<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                var found = child as T ?? Controls<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
