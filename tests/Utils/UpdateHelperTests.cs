using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class UpdateHelperTests
    {
        [Fact]
        public void UpdatesListNewChangedAndDeletedFiles()
        {
            var dir = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            try
            {
                File.WriteAllText(Path.Combine(dir, "a.txt"), "aaa");
                File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "bbb");
                var helper = new UpdateHelper();
                helper.LoadUpdateInfo(dir);
                Assert.Equal(UpdateHelperState.Initialized, helper.State);

                var updates = helper.GetUpdates(new[]
                    {
                        new FileUpdateInfo { RelativeFilePath = "a.txt", Version = "00" },
                        new FileUpdateInfo { RelativeFilePath = "z.txt", Version = "01" }
                    });

                var subB = Path.Combine("sub", "b.txt");
                Assert.Equal(new[] { subB, "a.txt", "z.txt" }, updates.Select(u => u.RelativeFilePath));
                Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("aaa"))), updates[1].Version);
                Assert.Null(updates[2].Version);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LoadQueriesSplitsOnGoLines()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "create table t (go int)\nGO\n\n  go  \ninsert t values (1)\n insert t values (2)\ngo\nselect go from t\n");
                var nl = Environment.NewLine;
                Assert.Equal(new[] { "create table t (go int)" + nl, "insert t values (1)" + nl + "insert t values (2)" + nl, "select go from t" + nl },
                    DbUpdateHelper.LoadQueries(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
