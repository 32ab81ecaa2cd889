using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// The program keeps its state in static fields, as one process per run does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BUFRAppTools.Tests
{
    /// <summary>
    /// Test data, fresh folders, the settings folder and the program's start with its dialog
    /// answered.
    /// </summary>
    static class Helpers
    {
        public static readonly string Sample = Data("samples/IUPC41_RJTD_010000_201701010300000_001.send");

        /// <summary>The program's settings folder, moved to a folder of the tests' own.</summary>
        public static readonly string SettingsDir;

        static Helpers()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
            SettingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MISSION", "WINPROBUFR");
        }

        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "BUFRAppTools.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A folder holding copies of the given data files.</summary>
        public static string InputFolder(params string[] files)
        {
            string dir = NewFolder();
            foreach (string file in files) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            return dir;
        }

        /// <summary>
        /// Starts the program as a user does and, once its dialog has filled its grid, hands the
        /// dialog to answer, which closes it with one of its buttons.
        /// </summary>
        public static int RunMain(Action<frm006_SelectOut> answer, params string[] args)
        {
            // A new user's settings: all items chosen, the default formulas.
            File.Delete(Path.Combine(SettingsDir, "SelectCategorys.dat"));
            File.Delete(Path.Combine(SettingsDir, "MathFormula.dat"));
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                frm006_SelectOut form = Application.OpenForms.OfType<frm006_SelectOut>().FirstOrDefault();
                if (form == null || form.DataGridView1.Rows.Count == 0) return;
                Application.Idle -= idle;
                answer(form);
            };
            Application.Idle += idle;
            try
            {
                return (int)typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Application.Idle -= idle;
            }
        }
    }
}
