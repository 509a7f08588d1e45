using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scanalyzer.Tests
{
    /// <summary>
    /// What the tests share: a fresh settings store that points at the sample database, and a
    /// way to answer the modal windows (message boxes, dialogs) that the program opens.
    /// </summary>
    public static class TestSupport
    {
        public static string RepoRoot
        {
            get
            {
                string dir = Path.GetDirectoryName(new Uri(typeof(TestSupport).Assembly.CodeBase).LocalPath);
                while (!File.Exists(Path.Combine(dir, "src", "Scanalyzer.csproj")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        public static string SampleCez
        {
            get { return Path.Combine(Path.GetDirectoryName(new Uri(typeof(MasterMDI).Assembly.CodeBase).LocalPath), "Sample.CEZ"); }
        }

        /// <summary>
        /// Clears every setting and points the database setting at the sample database.
        /// </summary>
        public static void ResetSettings()
        {
            Registry.CurrentUser.DeleteSubKeyTree(DataSaver.RootPath, false);
            using (DataSaver d = new DataSaver("FileBase"))
            {
                d.SetString("CEZ", SampleCez);
            }
        }

        /// <summary>
        /// Runs the action while every modal window that opens is handed to answer, which returns
        /// the text of the button to press (null, or a text no button has, closes the window, so
        /// that an unexpected window cannot hang the test). Returns "caption: text" of
        /// each message box seen, in order.
        /// </summary>
        public static List<string> Answering(Func<Form, string> answer, Action action)
        {
            List<string> seen = new List<string>();
            Dictionary<Form, DateTime> answered = new Dictionary<Form, DateTime>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible)
                    {
                        continue;
                    }
                    if (answered.ContainsKey(f))
                    {
                        // A window still open long after its answer would hang the test.
                        if (DateTime.Now - answered[f] > TimeSpan.FromSeconds(10))
                        {
                            seen.Add(f.Text + ": left open");
                            answered[f] = DateTime.MaxValue;
                            f.BeginInvoke(new Action(f.Close));
                        }
                        continue;
                    }
                    answered.Add(f, DateTime.Now);
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        seen.Add(f.Text + ": " + text.GetValue(f));
                    }
                    string press = null;
                    try
                    {
                        press = answer(f);
                    }
                    catch (Exception ex)
                    {
                        seen.Add(f.Text + ": answer failed: " + ex.Message);
                    }
                    Button button = AllControls(f).OfType<Button>().FirstOrDefault(b => press != null && b.Text.Replace("&", "") == press);
                    // Posted, so that a window the press opens is answered by later ticks.
                    if (button != null)
                    {
                        f.BeginInvoke(new Action(button.PerformClick));
                    }
                    else
                    {
                        f.BeginInvoke(new Action(f.Close));
                    }
                }
            };
            timer.Start();
            try
            {
                action();
                Application.DoEvents();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in AllControls(c))
                {
                    yield return inner;
                }
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return AllControls(parent).OfType<T>().First(c => c.Name == name);
        }

        public static Button ButtonOf(Control parent, string text)
        {
            return AllControls(parent).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
        }

        /// <summary>
        /// The item of that name in the window's own menus, at any depth.
        /// </summary>
        public static ToolStripMenuItem MenuItem(Form window, string name)
        {
            return AllControls(window).OfType<MenuStrip>().Where(m => m.FindForm() == window)
                .SelectMany(m => MenuItems(m.Items)).First(i => i.Name == name);
        }

        private static IEnumerable<ToolStripMenuItem> MenuItems(ToolStripItemCollection items)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (ToolStripMenuItem inner in MenuItems(item.DropDownItems))
                {
                    yield return inner;
                }
            }
        }

        public static string StatusText(MasterMDI mdi)
        {
            return string.Join("|", mdi.Controls.OfType<StatusStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Select(i => i.Text));
        }

        public static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (TreeNode inner in Nodes(n.Nodes))
                {
                    yield return inner;
                }
            }
        }
    }
}
