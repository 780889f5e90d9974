using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Downloads the version texts and the item data. A failed request answers with
/// CONNECTION_ERROR_STRING in place of the text.
/// </summary>
public static class DataDownloader
{
	/// <summary>
	/// Holds a NUL character, so no version or data text can equal it.
	/// </summary>
	public static readonly string CONNECTION_ERROR_STRING = "\0CONNECTION_ERROR";

	public class Data
	{
		public string RawData;
		public Dictionary<string, string[]> ParsedData;
	}

	public static IEnumerator DownloadRawData (string url, Action<string> callback)
	{
		WWW www = new WWW (url);
		yield return www;
		if (www.error == null) {
			callback (www.text);
		} else {
			Debug.Log (url + ": " + www.error);
			callback (CONNECTION_ERROR_STRING);
		}
	}

	/// <summary>
	/// On failure RawData is CONNECTION_ERROR_STRING and ParsedData is empty, not null.
	/// </summary>
	public static IEnumerator DownloadAndParseJsonData (string url, Action<Data> callback)
	{
		return DownloadRawData (url, rawData => callback (new Data {
			RawData = rawData,
			ParsedData = rawData == CONNECTION_ERROR_STRING ? new Dictionary<string, string[]> () : ParseJson (rawData)
		}));
	}

	/// <summary>
	/// The data is one JSON object with a key per item name, each value an array of strings read
	/// with the ROTMG_TABLE_* indices. Item order is kept, since the type headers rest on it.
	/// </summary>
	public static Dictionary<string, string[]> ParseJson (string json)
	{
		Dictionary<string, string[]> items = new Dictionary<string, string[]> ();
		using (JsonDocument document = JsonDocument.Parse (json)) {
			foreach (JsonProperty item in document.RootElement.EnumerateObject ()) {
				List<string> columns = new List<string> ();
				foreach (JsonElement column in item.Value.EnumerateArray ()) {
					columns.Add (column.GetString ());
				}
				items.Add (item.Name, columns.ToArray ());
			}
		}
		return items;
	}
}
