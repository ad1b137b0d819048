using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace folderAssemblyAccess.Tests
{
    // One class, so that no two tests change the current directory at once.
    public class FolderAccessTests : IDisposable
    {
        private const string Desktop = "C:\\Windows\\assembly\\Desktop.ini";
        private const string Desktop1 = "C:\\Windows\\assembly\\Desktop1.ini";
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string oldDirectory = Environment.CurrentDirectory;

        public FolderAccessTests()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(folder, true);
        }

        // Shows the form as Program does and clicks one of its buttons; a timer closes the MessageBox.
        private static void Click(string buttonName)
        {
            using (FolderAccess form = new FolderAccess())
            using (Timer closer = new Timer { Interval = 200 })
            {
                form.Show();
                closer.Tick += (sender, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                        open.Close();
                };
                closer.Start();
                ((Button)typeof(FolderAccess).GetField(buttonName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
            }
        }

        private string[] Files()
        {
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void Unlock_RenamesDesktopIni_AndMovesOlderDesktop1Aside()
        {
            File.WriteAllText(Desktop, "new");
            File.WriteAllText(Desktop1, "old");

            Click("bn_unlock");

            Assert.False(File.Exists(Desktop));
            Assert.Equal("new", File.ReadAllText(Desktop1));
            string aside = Assert.Single(Files(), n => n != Desktop1);
            Assert.Matches(@"^C:\\Windows\\assembly\\Desktop\d+\.ini$", aside);
            Assert.Equal("old", File.ReadAllText(aside));
        }

        [Fact]
        public void Unlock_WithoutDesktopIni_RenamesNothing()
        {
            File.WriteAllText(Desktop1, "old");

            Click("bn_unlock");

            Assert.Equal(new[] { Desktop1 }, Files());
            Assert.Equal("old", File.ReadAllText(Desktop1));
        }

        [Fact]
        public void Lock_RenamesDesktop1IniBack()
        {
            File.WriteAllText(Desktop1, "ini");

            Click("bn_lock");

            Assert.Equal(new[] { Desktop }, Files());
            Assert.Equal("ini", File.ReadAllText(Desktop));
        }

        [Fact]
        public void Lock_WithDesktopIniPresent_ChangesNothing()
        {
            File.WriteAllText(Desktop, "ini");
            File.WriteAllText(Desktop1, "ini1");

            Click("bn_lock");

            Assert.Equal("ini", File.ReadAllText(Desktop));
            Assert.Equal("ini1", File.ReadAllText(Desktop1));
        }
    }
}
