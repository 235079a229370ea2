/*
 * Runs a Form1 without a message loop. Start builds, shows and initialises the form, and Key and
 * Paint call its key and paint handlers directly, so each test step is one synchronous call. Get,
 * Set and Call reach private members by name through reflection. Start changes the process-wide
 * working directory, and the assembly attribute runs the tests one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleGods.Tests
{
    /// <summary>
    /// Drives a Form1 as the program joins it: started as Main does, then through its key
    /// handler and its paint. What it holds is read by reflection.
    /// </summary>
    static class Game
    {
        public static Form1 Start(string folder = null)
        {
            // The missing-file test passes a copied folder here, so the form's media come from
            // that copy; without one, the test output folder is used.
            Directory.SetCurrentDirectory(folder ?? AppDomain.CurrentDomain.BaseDirectory);
            Form1 form = new Form1();
            form.Show();
            Call(form, "InitializeSound");
            form.InitializeGraphics();
            return form;
        }

        public static Form1 StartRound()
        {
            Form1 form = Start();
            // D1 starts a round from the menu, and one paint runs its first frame before the test
            // looks at anything.
            Key(form, Keys.D1);
            Paint(form);
            return form;
        }

        public static void Key(Form1 form, Keys key)
        {
            Call(form, "OnKeyDown", new KeyEventArgs(key));
        }

        public static void Paint(Form1 form)
        {
            using (Graphics graphics = form.CreateGraphics())
            {
                Call(form, "OnPaint", new PaintEventArgs(graphics, form.ClientRectangle));
            }
        }

        public static Ship[] Ships(Form1 form)
        {
            return Get<Ship[]>(form, "ship");
        }

        public static Planet[] Planets(Form1 form)
        {
            return Get<Planet[]>(form, "planet");
        }

        /// <summary>
        /// Moves a planet or ship so that its centre is at x, y.
        /// </summary>
        public static void Place(Planet planet, float x, float y)
        {
            // Shifting by the gap between the wanted centre and the current one keeps the position
            // and the centre a fixed offset apart. For example, a centre at 116 sent to 500 adds
            // 384 to XPosition.
            planet.XPosition += x - planet.Center.X;
            planet.YPosition += y - planet.Center.Y;
        }

        public static T Get<T>(object target, string name)
        {
            return (T)Field(target, name).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            Field(target, name).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] arguments)
        {
            MethodInfo method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever the method throws. Rethrowing the inner exception with
                // its stack lets tests assert on the real exception type.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static FieldInfo Field(object target, string name)
        {
            // Private fields declared on a base type are not returned for the derived type, so
            // each base is searched in turn.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
