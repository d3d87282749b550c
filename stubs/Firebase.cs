// Stand-in for the Firebase Realtime Database, a server that can't be had here: no network, one
// JSON tree (Newtonsoft.Json's JToken) that is written to a JSON file after each change and read
// back when the file exists. The file is FIREBASE_DATABASE_FILE, else firebase-database.json in
// the program's folder.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// The program has one thread, so the continuation runs on it as soon as the task is done.
        /// </summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) =>
            task.ContinueWith(continuation, TaskContinuationOptions.ExecuteSynchronously);
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static string FilePath => Environment.GetEnvironmentVariable("FIREBASE_DATABASE_FILE") ?? Path.Combine(AppContext.BaseDirectory, "firebase-database.json");

        readonly string filePath = FilePath;
        internal readonly JObject root;

        FirebaseDatabase()
        {
            root = File.Exists(filePath) ? JObject.Parse(File.ReadAllText(filePath)) : new JObject();
        }

        /// <summary>
        /// The url is not reached: the tree is kept in the file.
        /// </summary>
        public static FirebaseDatabase GetInstance(FirebaseApp app, string url) => new FirebaseDatabase();

        public DatabaseReference RootReference => new DatabaseReference(this, new string[0]);

        internal void Save() => File.WriteAllText(filePath, root.ToString());
    }

    public class DatabaseReference
    {
        static long lastPushKey;

        readonly FirebaseDatabase database;
        readonly string[] path;

        internal DatabaseReference(FirebaseDatabase database, string[] path)
        {
            this.database = database;
            this.path = path;
        }

        public string Key => path.LastOrDefault();

        public DatabaseReference Child(string pathString) =>
            new DatabaseReference(database, path.Concat(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());

        /// <summary>
        /// A new child whose key, from the clock's ticks, is unique and sorts in time order.
        /// </summary>
        public DatabaseReference Push()
        {
            lastPushKey = Math.Max(lastPushKey + 1, DateTime.UtcNow.Ticks);
            return Child("-" + lastPushKey.ToString("x16"));
        }

        public Task SetRawJsonValueAsync(string jsonValue) => Set(JToken.Parse(jsonValue));

        public Task SetValueAsync(object value) => Set(value == null ? null : JToken.FromObject(value));

        /// <summary>
        /// The handler gets the node's current value, null where there is none; what it returns is written.
        /// </summary>
        public Task RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            JToken current = path.Aggregate((JToken)database.root, (node, key) => (node as JObject)?[key]);
            MutableData result = transaction(new MutableData { Value = current?.ToObject<object>() }).data;
            return SetValueAsync(result.Value);
        }

        Task Set(JToken value)
        {
            JObject parent = database.root;
            foreach (string key in path.Take(path.Length - 1))
            {
                parent = parent[key] as JObject ?? (JObject)(parent[key] = new JObject());
            }
            if (value == null || value.Type == JTokenType.Null)
            {
                parent.Remove(path.Last());
            }
            else
            {
                parent[path.Last()] = value;
            }
            database.Save();
            return Task.CompletedTask;
        }
    }

    public class MutableData
    {
        public object Value { get; set; }
    }

    public class TransactionResult
    {
        internal MutableData data;

        public static TransactionResult Success(MutableData data) => new TransactionResult { data = data };
    }
}
