using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WAMTest1;
using Xunit;

// The forms share FormMain's static state and this thread's message queue.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WhackAMonty.Tests
{
    /// <summary>
    /// Drives FormMain as a user does: its own menu, tap and focus handlers and its frame loop,
    /// reached by reflection.
    /// </summary>
    static class Drive
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly List<FormMain> opened = new List<FormMain>();

        /// <summary>
        /// Where FormMain keeps the top five: beside the exe.
        /// </summary>
        public static readonly string ScoreFile = Path.Combine(Path.GetDirectoryName(typeof(FormMain).Assembly.Location), "highscore.bin");

        public static object Get(object o, string field)
        {
            return o.GetType().GetField(field, Members).GetValue(o);
        }

        public static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, Members).SetValue(o, value);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, Members).Invoke(o, args);
        }

        /// <summary>
        /// Writes highscore.bin (null: removes it), then makes the form as Program.Main does, with
        /// its window, unmapped. Its first tick is held back, and so is every earlier form's: the
        /// tests run the frame loop with RunFrames.
        /// </summary>
        public static FormMain Open(string scores)
        {
            if (scores == null)
            {
                File.Delete(ScoreFile);
            }
            else
            {
                File.WriteAllText(ScoreFile, scores);
            }
            opened.Add(new FormMain());
            IntPtr window = opened[opened.Count - 1].Handle;
            foreach (FormMain form in opened)
            {
                ((Timer)Get(form, "timer1")).Enabled = false;
            }
            return opened[opened.Count - 1];
        }

        /// <summary>
        /// Runs the frame loop (timer1_Tick) with the clock going; after the given time it does
        /// what a user does then, if anything, and the loop stops as it does on a pause.
        /// </summary>
        public static void RunFrames(FormMain form, int milliseconds, Action then = null)
        {
            bool stoppedHere = false;
            Timer stop = new Timer { Interval = milliseconds };
            stop.Tick += delegate
            {
                stop.Stop();
                if (then != null)
                {
                    then();
                }
                stoppedHere = !(bool)Get(form, "m_DrawingPaused");
                Set(form, "m_DrawingPaused", true);
            };
            Set(form, "m_DrawingPaused", false);
            ((System.Diagnostics.Stopwatch)Get(form, "m_StopWatch")).Start();
            stop.Start();
            Call(form, "timer1_Tick", form, EventArgs.Empty);
            stop.Dispose();
            if (stoppedHere)
            {
                Set(form, "m_DrawingPaused", false);
            }
        }

        public static void Click(FormMain form, string menuItem)
        {
            Call(form, menuItem + "_Click_1", form, EventArgs.Empty);
        }

        public static string Menu(FormMain form, string menuItem)
        {
            return ((MenuItem)Get(form, menuItem)).Text;
        }

        public static void Tap(FormMain form, int x, int y)
        {
            Call(form, "FormMain_MouseDown", form, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>
        /// Taps, and gives the message box that this brings up the answer; returns the box's
        /// caption and text.
        /// </summary>
        public static string[] TapAndAnswer(FormMain form, int x, int y, DialogResult answer)
        {
            string[] box = null;
            Timer look = new Timer { Interval = 50 };
            look.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (!(f is FormMain))
                    {
                        look.Stop();
                        box = new[] { f.Text, (string)Get(f, "msgbox_text") };
                        f.DialogResult = answer;
                        return;
                    }
                }
            };
            look.Start();
            Tap(form, x, y);
            look.Dispose();
            return box;
        }

        public static Text Label(FormMain form, PlayField.MessageLabel label)
        {
            return ((Dictionary<PlayField.MessageLabel, Text>)Get(Get(form, "Field"), "MessageTexts"))[label];
        }

        public static bool Shown(FormMain form, PlayField.MessageLabel label)
        {
            Text.TextDrawState state = Label(form, label).DrawState;
            return state != Text.TextDrawState.Invisible && state != Text.TextDrawState.Disappearing;
        }

        public static ArrayList Sprites(FormMain form, string list)
        {
            return (ArrayList)Get(Get(form, "Field"), list);
        }
    }
}
