using System;
using System.IO;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RingToneMaker.Tests
{
    /// <summary>
    /// Drives the console phone in process; every test starts from an empty isolated storage.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>
        /// Collects everything the phone writes, so tests can search it for tagged lines such as
        /// "[message]" or "[browser]".
        /// </summary>
        protected readonly StringWriter Output = new StringWriter();
        protected ConsolePhone Phone;
        /// <summary>
        /// A new GUID per test instance gives each test its own folder, so ringtones saved by one
        /// test never appear in another.
        /// </summary>
        protected readonly string RingtoneFolder = Path.Combine(Path.GetTempPath(), "rtm-ringtones-" + Guid.NewGuid().ToString("N"));

        static PhoneTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "rtm-phone-" + Guid.NewGuid().ToString("N")));
        }

        protected PhoneTest()
        {
            using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Only top-level files are deleted, which clears state such as saved settings left
                // by an earlier test.
                foreach (string file in store.GetFileNames())
                {
                    store.DeleteFile(file);
                }
            }
            PhoneStandIn.Device.RingtoneFolder = RingtoneFolder;
        }

        /// <summary>
        /// Builds a new phone each time, so a test may call Start again to simulate a restart over
        /// the same storage and output.
        /// </summary>
        protected string Start(bool light = false, bool noDriver = false, string library = null)
        {
            Phone = new ConsolePhone { Output = Output, LightTheme = light, NoDriver = noDriver };
            if (library != null)
            {
                Phone.LibraryFolder = library;
            }
            Phone.Start();
            return Phone.Screen();
        }

        /// <summary>
        /// Runs the commands and gives the screen after the last.
        /// </summary>
        protected string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                // The command text is the failure message, so a refused command names itself in
                // the test report.
                Assert.True(Phone.Run(command), command);
            }
            return Phone.Screen();
        }

        public void Dispose()
        {
            if (Phone != null)
            {
                Phone.Close();
            }
            // The folder exists only if the phone saved a ringtone, so its presence is checked
            // before the recursive delete.
            if (Directory.Exists(RingtoneFolder))
            {
                Directory.Delete(RingtoneFolder, true);
            }
        }
    }
}
