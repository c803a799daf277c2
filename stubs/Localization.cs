// Stand-in for Unity's Localization package: string tables are CSV files (one a table, header `key,en,es`)
// read at first use from the output's Localization/ folder; lookups answer in the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public LocaleIdentifier(string code) { Code = code; }
        public string Code { get; }
    }

    public class Locale
    {
        public LocaleIdentifier Identifier { get; internal set; }
    }

    public class LocalizedString
    {
        public string TableReference { get; set; }
        public string TableEntryReference { get; set; }

        public AsyncOperationHandle<string> GetLocalizedStringAsync()
        {
            var handle = new AsyncOperationHandle<string>();
            string text = LocalizationSettings.Lookup(TableReference, TableEntryReference);
            Engine.Defer(() => handle.Complete(text != null, text));
            return handle;
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public static class LocalizationSettings
    {
        private static Dictionary<string, Dictionary<string, string[]>> tables;
        private static LocalesProvider locales;
        private static Locale selected;
        private static AsyncOperationHandle<object> initialization;

        public static AsyncOperationHandle<object> InitializationOperation
        {
            get
            {
                if (initialization == null)
                {
                    var handle = initialization = new AsyncOperationHandle<object>();
                    Engine.Defer(() => handle.Complete(true, null));
                }
                return initialization;
            }
        }

        public static LocalesProvider AvailableLocales { get { Load(); return locales; } }

        public static Locale SelectedLocale
        {
            get => selected ?? AvailableLocales.Locales.FirstOrDefault();
            set => selected = value;
        }

        internal static void Reset()
        {
            selected = null;
            initialization = null;
        }

        internal static string Lookup(string table, string key)
        {
            Load();
            int column = AvailableLocales.Locales.IndexOf(SelectedLocale) + 1;
            return tables.TryGetValue(table ?? "", out var rows) && rows.TryGetValue(key ?? "", out string[] row) && column < row.Length ? row[column] : null;
        }

        private static void Load()
        {
            if (tables != null) return;
            tables = new Dictionary<string, Dictionary<string, string[]>>();
            locales = new LocalesProvider();
            string folder = Path.Combine(AppContext.BaseDirectory, "Localization");
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.csv").OrderBy(f => f))
            {
                var rows = File.ReadAllLines(file).Where(l => l.Trim() != "").Select(Split).ToList();
                if (locales.Locales.Count == 0)
                    locales.Locales.AddRange(rows[0].Skip(1).Select(code => new Locale { Identifier = new LocaleIdentifier(code) }));
                tables[Path.GetFileNameWithoutExtension(file)] = rows.Skip(1).ToDictionary(r => r[0]);
            }
        }

        // One CSV line: fields split by commas; a quoted field may hold commas and doubled quotes.
        private static string[] Split(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { fields.Add(field.ToString()); field.Clear(); }
                else field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // A coroutine may yield it: it waits while MoveNext is true, that is until the operation is done.
    public class AsyncOperationHandle<T> : IEnumerator
    {
        /// <summary>
        /// Unlike Addressables, where the handle is a struct, this handle is a class, so it can be
        /// null. A handler added after Complete has run is never called here, while Addressables
        /// still calls a handler added to an operation that is already done.
        /// </summary>
        public event Action<AsyncOperationHandle<T>> Completed;
        public AsyncOperationStatus Status { get; private set; }
        public T Result { get; private set; }
        public bool IsDone => Status != AsyncOperationStatus.None;

        internal void Complete(bool succeeded, T result)
        {
            Status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            Result = result;
            Completed?.Invoke(this);
        }

        public bool MoveNext() => !IsDone;
        public object Current => null;
        public void Reset() { }
    }
}
