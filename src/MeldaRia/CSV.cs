/*
 * Reads a comma-separated TextAsset into rows of cells. Lines may end in \n or \r\n; a cell in
 * double quotes may hold commas and line breaks, and "" inside it stands for one quote (the
 * quotes themselves are dropped). Blank lines, and lines of nothing but empty cells, are skipped;
 * with _skipHeader the first remaining row (the column titles) is left out as well.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MeldaRia
{
	public class CSV
	{
		public static List<string[]> PopulateFromCSV(TextAsset _asset, bool _skipHeader)
		{
			List<string[]> rows = new List<string[]>();

			if (_asset == null)
			{
				Debug.LogError("CSV: no TextAsset to read");
				return rows;
			}

			string text = _asset.text.TrimStart('\uFEFF');
			List<string> cells = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool inQuotes = false;
			bool headerSkipped = !_skipHeader;

			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];

				if (inQuotes)
				{
					if (c == '"')
					{
						if (i + 1 < text.Length && text[i + 1] == '"')
						{
							cell.Append('"');
							i++;
						}
						else
						{
							inQuotes = false;
						}
					}
					else
					{
						cell.Append(c);
					}
				}
				else if (c == '"')
				{
					inQuotes = true;
				}
				else if (c == ',')
				{
					cells.Add(cell.ToString());
					cell.Length = 0;
				}
				else if (c == '\r' || c == '\n')
				{
					// "\r\n" ends one line, not two
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}

					EndRow(rows, cells, cell, ref headerSkipped);
				}
				else
				{
					cell.Append(c);
				}
			}

			EndRow(rows, cells, cell, ref headerSkipped);

			return rows;
		}

		private static void EndRow(List<string[]> _rows, List<string> _cells, StringBuilder _cell, ref bool _headerSkipped)
		{
			_cells.Add(_cell.ToString());
			_cell.Length = 0;

			bool blank = true;
			for (int i = 0; i < _cells.Count; i++)
			{
				if (_cells[i].Trim().Length > 0)
				{
					blank = false;
					break;
				}
			}

			if (!blank)
			{
				if (_headerSkipped)
				{
					_rows.Add(_cells.ToArray());
				}
				else
				{
					_headerSkipped = true;
				}
			}

			_cells.Clear();
		}
	}
}
