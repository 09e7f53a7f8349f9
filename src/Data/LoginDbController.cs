using System.IO;
using SQLite;
using Xamarin.Essentials;

namespace quadetor.Data
{
    /// <summary>
    /// Opens the app's local database in the device's data folder and creates its sign-in table.
    /// </summary>
    public class LoginDbController
    {
        readonly SQLiteConnection database;

        public LoginDbController()
        {
            database = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "quadetor.db3"));
            database.CreateTable<Login>();
        }
    }

    public class Login
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Username { get; set; }
    }
}
