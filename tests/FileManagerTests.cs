/*
 * Saves a table through FileManager into a random temporary data folder, checks that the file
 * lands under local_data, reads it back and then deletes it.
 */
using System.Collections;
using System.IO;
using Telreto.FileSystem;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FileManagerTests
    {
        [Fact]
        public void SavedTableIsReadBackFromTheLocalDataFolder()
        {
            Player.Reset();
            // A new folder for each run keeps files from other runs out of the check.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "fm-" + Path.GetRandomFileName());
            var files = new GameObject("FileManager").AddComponent<FileManager>();

            var data = new Hashtable { { "AP", 5 }, { "Ruby", "120" } };
            Assert.True(files.SaveData(FileManager.Folder_Type.Data, "OfflineData.json", data));

            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "local_data", "OfflineData.json")));
            Hashtable read = files.FileRead_Hashtable(FileManager.Folder_Type.Data, "OfflineData.json");
            // The number comes back as a double, 5.0, while the string "120" stays a string.
            Assert.Equal(5.0, read["AP"]);
            Assert.Equal("120", read["Ruby"]);
            Assert.True(files.DeleteFile(FileManager.Folder_Type.Data, "OfflineData.json"));
            Assert.False(files.FileCheck(FileManager.Folder_Type.Data, "OfflineData.json"));
        }
    }
}
