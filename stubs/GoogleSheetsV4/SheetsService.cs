// Stand-in for the Google.Apis.Sheets.v4 client library (not served by NuGet), with only the
// members RALTEVIO's GoogleSheets.cs calls. It is built on the real Google.Apis service base, but
// instead of calling the Sheets web API it reads the cells of a range from a local stand-in of the
// spreadsheet: the folder named by the appSetting "SheetsFolder" (relative to the program's folder;
// default "sheets") holds one folder per spreadsheet id with one CSV file per tab, as a spreadsheet
// program exports them (<SheetsFolder>/<spreadsheet id>/<tab name>.csv).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Google.Apis.Services;
using Google.Apis.Sheets.v4.Data;

namespace Google.Apis.Sheets.v4
{
    public class SheetsService : BaseClientService
    {
        /// <summary>
        /// Credentials or an API key in the initializer are never checked here, because Execute
        /// reads local files and sends no request; with the real client, a missing or wrong
        /// credential makes Execute fail.
        /// </summary>
        public SheetsService(BaseClientService.Initializer initializer) : base(initializer)
        {
            Spreadsheets = new SpreadsheetsResource(this);
        }

        public override IList<string> Features => new string[0];
        public override string Name => "sheets";
        public override string BaseUri => "https://sheets.googleapis.com/";
        public override string BasePath => "";
        public override string BatchUri => "https://sheets.googleapis.com/batch";
        public override string BatchPath => "batch";

        public virtual SpreadsheetsResource Spreadsheets { get; }

        /// <summary>The folder holding the local spreadsheets.</summary>
        internal string Folder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SheetsFolder"] ?? "sheets");

        public class Scope
        {
            public static string SpreadsheetsReadonly = "https://www.googleapis.com/auth/spreadsheets.readonly";
        }
    }

    public class SpreadsheetsResource
    {
        public SpreadsheetsResource(SheetsService service)
        {
            Values = new ValuesResource(service);
        }

        public virtual ValuesResource Values { get; }

        public class ValuesResource
        {
            private readonly SheetsService service;

            public ValuesResource(SheetsService service)
            {
                this.service = service;
            }

            public virtual GetRequest Get(string spreadsheetId, string range)
            {
                return new GetRequest(service, spreadsheetId, range);
            }

            public class GetRequest
            {
                private readonly SheetsService service;

                public GetRequest(SheetsService service, string spreadsheetId, string range)
                {
                    this.service = service;
                    SpreadsheetId = spreadsheetId;
                    Range = range;
                }

                public virtual string SpreadsheetId { get; }
                public virtual string Range { get; }

                /// <summary>
                /// Like the web API: formatted cell texts row by row, trailing empty cells and rows
                /// left out, Values null when the range holds nothing.
                /// </summary>
                public ValueRange Execute()
                {
                    string dir = Path.Combine(service.Folder, SpreadsheetId ?? "");
                    // The not-found error adds the folder path to the service's message, text that
                    // the real Sheets API does not send.
                    if (string.IsNullOrEmpty(SpreadsheetId) || !Directory.Exists(dir))
                        throw new GoogleApiException(service.Name, "Requested entity was not found. (no spreadsheet folder " + dir + ")") { HttpStatusCode = HttpStatusCode.NotFound };

                    var cells = ParseRange(Range, out string tab);
                    // A range without a tab name reads the CSV file whose name sorts first by
                    // ordinal comparison. The Sheets API reads the first visible sheet, which need
                    // not be the one whose name sorts first.
                    string file = tab == null
                        ? Directory.GetFiles(dir, "*.csv").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault()
                        : Path.Combine(dir, tab + ".csv");
                    if (file == null || !File.Exists(file))
                        throw new GoogleApiException(service.Name, "Unable to parse range: " + Range) { HttpStatusCode = HttpStatusCode.BadRequest };

                    var rows = ReadCsv(File.ReadAllText(file));
                    var values = new List<IList<object>>();
                    for (int r = cells[1]; r <= cells[3] && r < rows.Count; r++)
                    {
                        var row = new List<object>();
                        for (int c = cells[0]; c <= cells[2] && c < rows[r].Count; c++)
                            row.Add(rows[r][c]);
                        while (row.Count > 0 && (string)row[row.Count - 1] == "")
                            row.RemoveAt(row.Count - 1);
                        values.Add(row);
                    }
                    while (values.Count > 0 && values[values.Count - 1].Count == 0)
                        values.RemoveAt(values.Count - 1);

                    return new ValueRange { Values = values.Count == 0 ? null : values };
                }

                /// <summary>
                /// A1 notation: [tab!]A1:C20, A:C, 2:9, B3, or a tab name alone. Returns first
                /// column, first row, last column, last row (0-based, open ends int.MaxValue).
                /// </summary>
                private static int[] ParseRange(string range, out string tab)
                {
                    tab = null;
                    string cells = range ?? "";
                    int bang = cells.LastIndexOf('!');
                    if (bang >= 0)
                    {
                        tab = cells.Substring(0, bang);
                        cells = cells.Substring(bang + 1);
                    }
                    else if (cells != "" && !System.Text.RegularExpressions.Regex.IsMatch(cells, @"^[A-Za-z]*\d*(:[A-Za-z]*\d*)?$"))
                    {
                        // Text that is not A1 notation is taken only as a tab name; the Sheets API
                        // would also look it up as a named range, which this stub does not know.
                        tab = cells;
                        cells = "";
                    }
                    if (tab != null && tab.Length > 1 && tab.StartsWith("'") && tab.EndsWith("'"))
                        tab = tab.Substring(1, tab.Length - 2).Replace("''", "'");

                    var res = new[] { 0, 0, int.MaxValue, int.MaxValue };
                    if (cells == "")
                        return res;
                    var ends = cells.Split(':');
                    if (ends.Length > 2)
                        throw new GoogleApiException("sheets", "Unable to parse range: " + range);
                    ParseCell(ends[0], range, out res[0], out res[1], 0);
                    if (ends.Length == 2)
                        ParseCell(ends[1], range, out res[2], out res[3], int.MaxValue);
                    else
                    {
                        res[2] = res[0];
                        res[3] = res[1];
                    }
                    return res;
                }

                private static void ParseCell(string cell, string range, out int col, out int row, int open)
                {
                    var m = System.Text.RegularExpressions.Regex.Match(cell.Trim(), @"^([A-Za-z]*)(\d*)$");
                    if (!m.Success || cell.Trim() == "")
                        throw new GoogleApiException("sheets", "Unable to parse range: " + range);
                    col = open;
                    if (m.Groups[1].Value != "")
                    {
                        col = 0;
                        foreach (char ch in m.Groups[1].Value.ToUpperInvariant())
                            col = col * 26 + (ch - 'A' + 1);
                        col--;
                    }
                    row = m.Groups[2].Value != "" ? int.Parse(m.Groups[2].Value) - 1 : open;
                }

                /// <summary>Comma-separated rows; quoted fields may hold commas, quotes ("") and line breaks.</summary>
                private static List<List<string>> ReadCsv(string text)
                {
                    var rows = new List<List<string>>();
                    var row = new List<string>();
                    var field = new StringBuilder();
                    bool quoted = false;
                    for (int i = 0; i < text.Length; i++)
                    {
                        char ch = text[i];
                        if (quoted)
                        {
                            if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                            else if (ch == '"') quoted = false;
                            else field.Append(ch);
                        }
                        else if (ch == '"') quoted = true;
                        else if (ch == ',') { row.Add(field.ToString()); field.Clear(); }
                        else if (ch == '\n' || ch == '\r')
                        {
                            if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                            row.Add(field.ToString()); field.Clear();
                            rows.Add(row);
                            row = new List<string>();
                        }
                        else field.Append(ch);
                    }
                    if (field.Length > 0 || row.Count > 0)
                    {
                        row.Add(field.ToString());
                        rows.Add(row);
                    }
                    return rows;
                }
            }
        }
    }
}

namespace Google.Apis.Sheets.v4.Data
{
    public class ValueRange : Google.Apis.Requests.IDirectResponseSchema
    {
        public virtual IList<IList<object>> Values { get; set; }
        public virtual string ETag { get; set; }
    }
}
