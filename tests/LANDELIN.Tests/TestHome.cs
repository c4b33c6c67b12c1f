using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANDELIN.Tests
{
    /// <summary>
    /// Points HOME (the app's data folder) at a new temporary folder for one test.
    /// </summary>
    public class TestHome : IDisposable
    {
        readonly string _previous = Environment.GetEnvironmentVariable("HOME");

        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "landelin-" + Guid.NewGuid().ToString("N"));

        public TestHome()
        {
            Directory.CreateDirectory(Path);
            Environment.SetEnvironmentVariable("HOME", Path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _previous);
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
