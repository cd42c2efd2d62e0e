/*
 * Runs the settings writer's entry point with a home URL and a file path inside folders that do
 * not yet exist, then reads the file back and checks the URL. A missing file deserializes to null.
 */
using System.IO;
using CreateOptionObject;
using VelmeZa.OpenClass;
using Xunit;

namespace VelmeZa.Tests
{
    public class CooTests
    {
        [Fact]
        public void MainWritesTheSettingsFileIntoANewFolder()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "sub", "Option.dat");
            // The entry point is invoked through reflection with a single string array, the same
            // shape a command line passes.
            typeof(FileHandle).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "https://home.example/script?AgentCode=AG1234", file } });
            OptionConfig config = (OptionConfig)new FileHandle().DeserializeObject(file);
            Assert.Equal("https://home.example/script?AgentCode=AG1234", config.HomeUrl);
        }

        [Fact]
        public void DeserializeObjectOfAMissingFileIsNull()
        {
            Assert.Null(new FileHandle().DeserializeObject(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
        }
    }
}
