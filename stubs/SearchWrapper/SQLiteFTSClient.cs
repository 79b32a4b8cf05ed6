// Stand-in for SearchWrapper.SQLiteFTSClient (not served): searches a book's search-1.db with SQLite full-text
// search. The index is the first FTS3/4/5 virtual table of the file; each hit carries its columns and a snippet.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

namespace SearchWrapper
{
	public class SQLiteFTSResult
	{
		public string epubId;
		public long rowid;
		/// <summary>Text around the match, the matched words between &lt;b&gt; and &lt;/b&gt;.</summary>
		public string snippet;
		/// <summary>The indexed row, by column name.</summary>
		public Dictionary<string, string> fields = new Dictionary<string, string>();
	}

	public class SQLiteFTSClient
	{
		private readonly string dbPath;
		private readonly string connectionString;
		private List<SQLiteFTSResult> results = new List<SQLiteFTSResult>();

		public SQLiteFTSClient(string dbPath)
		{
			this.dbPath = dbPath;
			connectionString = "Data Source=" + dbPath + ";Version=3;Read Only=True;";
		}

		/// <summary>Runs the query; the hits are then read with GetResults/GetResultCount.</summary>
		public void Search(string query, bool prefix)
		{
			results = new List<SQLiteFTSResult>();
			if (!System.IO.File.Exists(dbPath)) throw new System.IO.FileNotFoundException("Search database not found", dbPath);
			using (var connection = new SQLiteConnection(connectionString))
			{
				connection.Open();
				string table, sql;
				bool fts5 = FindTable(connection, out table, out sql);
				string match = ToMatch(query, prefix, fts5);
				if (match == null) return;
				string snippet = fts5 ? "snippet(\"" + table + "\", -1, '<b>', '</b>', '...', 16)" : "snippet(\"" + table + "\", '<b>', '</b>', '...')";
				using (var cmd = new SQLiteCommand("SELECT rowid, *, " + snippet + " FROM \"" + table + "\" WHERE \"" + table + "\" MATCH @q ORDER BY rowid", connection))
				{
					cmd.Parameters.AddWithValue("@q", match);
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							var r = new SQLiteFTSResult { rowid = Convert.ToInt64(reader.GetValue(0)) };
							for (int i = 1; i < reader.FieldCount - 1; i++)
							{
								r.fields[reader.GetName(i)] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i));
							}
							r.snippet = Convert.ToString(reader.GetValue(reader.FieldCount - 1));
							results.Add(r);
						}
					}
				}
			}
		}

		public IList<SQLiteFTSResult> GetResults(int limit)
		{
			return results.Take(Math.Max(limit, 0)).ToList();
		}

		public int GetResultCount()
		{
			return results.Count;
		}

		/// <summary>Indexed words that start with the last word of the query, most frequent first.</summary>
		public IList<string> GetAutoCompletion(string query, int limit)
		{
			var words = Words(query);
			if (words.Count == 0) return new List<string>();
			string last = words[words.Count - 1].ToLowerInvariant();
			var counts = new Dictionary<string, int>();
			if (!System.IO.File.Exists(dbPath)) throw new System.IO.FileNotFoundException("Search database not found", dbPath);
			using (var connection = new SQLiteConnection(connectionString))
			{
				connection.Open();
				string table, sql;
				bool fts5 = FindTable(connection, out table, out sql);
				using (var cmd = new SQLiteCommand("SELECT * FROM \"" + table + "\" WHERE \"" + table + "\" MATCH @q", connection))
				{
					cmd.Parameters.AddWithValue("@q", ToMatch(query, true, fts5));
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							for (int i = 0; i < reader.FieldCount; i++)
							{
								if (reader.IsDBNull(i) || !(reader.GetValue(i) is string)) continue;
								foreach (var w in Words(reader.GetString(i)))
								{
									string lw = w.ToLowerInvariant();
									if (!lw.StartsWith(last, StringComparison.Ordinal)) continue;
									int c;
									counts.TryGetValue(lw, out c);
									counts[lw] = c + 1;
								}
							}
						}
					}
				}
			}
			string head = string.Join(" ", words.Take(words.Count - 1));
			return counts.OrderByDescending(p => p.Value).ThenBy(p => p.Key, StringComparer.Ordinal).Take(Math.Max(limit, 0))
				.Select(p => head.Length > 0 ? head + " " + p.Key : p.Key).ToList();
		}

		private static bool FindTable(SQLiteConnection connection, out string table, out string sql)
		{
			using (var cmd = new SQLiteCommand("SELECT name, sql FROM sqlite_master WHERE type = 'table' AND sql LIKE 'CREATE VIRTUAL TABLE%' ORDER BY rowid", connection))
			using (var reader = cmd.ExecuteReader())
			{
				while (reader.Read())
				{
					sql = reader.GetString(1);
					var m = Regex.Match(sql, @"USING\s+(fts[345])", RegexOptions.IgnoreCase);
					if (!m.Success) continue;
					table = reader.GetString(0);
					return m.Groups[1].Value == "fts5";
				}
			}
			throw new InvalidOperationException("No full-text table in the search database");
		}

		private static List<string> Words(string text)
		{
			return Regex.Matches(text ?? "", @"[\p{L}\p{N}]+").Cast<Match>().Select(m => m.Value).ToList();
		}

		/// <summary>
		/// Each word of the query as a quoted term (all must match); with prefix, the last one as a prefix
		/// ("w*" inside the quotes for FTS3/4, "w"* for FTS5).
		/// </summary>
		private static string ToMatch(string query, bool prefix, bool fts5)
		{
			var words = Words(query);
			if (words.Count == 0) return null;
			return string.Join(" ", words.Select((w, i) => !prefix || i < words.Count - 1 ? "\"" + w + "\"" : fts5 ? "\"" + w + "\"*" : "\"" + w + "*\""));
		}
	}
}
