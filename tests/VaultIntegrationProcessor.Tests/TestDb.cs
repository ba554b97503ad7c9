using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VaultIntegrationProcessor.Tests
{
    /// <summary>
    /// A fresh Vault database from db/schema.sql in a new working folder for each test; the
    /// program's connection string names vault.db in the current folder.
    /// </summary>
    public class TestDb : IDisposable
    {
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Dir;

        public TestDb()
        {
            Dir = Path.Combine(Path.GetTempPath(), "vip-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
            Exec(File.ReadAllText(Path.Combine(BinDir, "schema.sql")));
        }

        public string Folder(string name)
        {
            string path = Path.Combine(Dir, name) + "/";
            Directory.CreateDirectory(path);
            return path;
        }

        public void Exec(string sql, params object[] args)
        {
            using (var cn = new SQLiteConnection("Data Source=" + Path.Combine(Dir, "vault.db")))
            {
                cn.Open();
                using (var cmd = new SQLiteCommand(sql, cn))
                {
                    for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public object Scalar(string sql)
        {
            using (var cn = new SQLiteConnection("Data Source=" + Path.Combine(Dir, "vault.db")))
            {
                cn.Open();
                using (var cmd = new SQLiteCommand(sql, cn)) return cmd.ExecuteScalar();
            }
        }

        /// <summary>Adds an active task with its parameters (name, value pairs).</summary>
        public void AddTask(int taskId, string name, string frequency, int minutes, int? vendorId, params string[] parameters)
        {
            Exec("INSERT OR IGNORE INTO Entities (EntityId, Name, Active) VALUES (1, 'Test', 1)");
            Exec("INSERT INTO Tasks (TaskId, EntityId, Name, Description, Type, Frequency, Minutes, VendorId, Active) VALUES (@p0, 1, @p1, @p2, 'Test', @p3, @p4, @p5, 1)",
                taskId, name, name + " task", frequency, minutes, (object)vendorId ?? DBNull.Value);
            for (int i = 0; i + 1 < parameters.Length; i += 2)
                Exec("INSERT INTO TaskParameters (TaskId, ParamName, ParamValue) VALUES (@p0, @p1, @p2)", taskId, parameters[i], parameters[i + 1]);
        }

        /// <summary>
        /// Loads the active tasks as the main window does, and returns the window's workers.
        /// </summary>
        public BLL.BaseWorkers LoadWorkers()
        {
            var form = new frmMain();
            Invoke(form, "LoadApplication");
            return (BLL.BaseWorkers)Field(form, "_workers");
        }

        /// <summary>Loads the tasks and runs the named one as its schedule would.</summary>
        public BLL.BaseWorker Run(string taskName)
        {
            var worker = System.Linq.Enumerable.Single(LoadWorkers(), w => w.TaskName == taskName);
            worker.Process();
            return worker;
        }

        /// <summary>
        /// Loads the tasks and runs the named one, cancelling it as a user would when a progress
        /// message contains the given text.
        /// </summary>
        public BLL.BaseWorker RunCancelledAt(string taskName, string message)
        {
            var worker = System.Linq.Enumerable.Single(LoadWorkers(), w => w.TaskName == taskName);
            worker.Worker.ProgressChanged += (s, e) => { if (((BLL.ThreadStatus)e.UserState).Message.Contains(message)) worker.Worker.CancelAsync(); };
            worker.Process();
            return worker;
        }

        /// <summary>
        /// Starts a local Python server and waits (up to 5 seconds) until it accepts connections on
        /// its port; its error output is read and dropped.
        /// </summary>
        public static Process StartServer(string arguments, int port)
        {
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", arguments) { UseShellExecute = false, RedirectStandardError = true });
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            for (int i = 0; i < 50; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return server; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            return server;
        }

        public static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public static object Field(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
