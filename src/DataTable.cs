/*
 * Provides random bot names from a text asset and stores two lifetime counters in PlayerPrefs. The
 * name table is loaded lazily on first use and kept in static fields shared by every instance.
 */
using UnityEngine;
using System;
using System.IO;

public class DataTable : Singleton<DataTable> {
	private static string[] sAllName;

	//------------------------------------------------
	private static int sIndexName = -1;
	
	private void parseNameTable() {
		TextAsset textAsset = (TextAsset)Resources.Load( "TextAssets/Names_Tbl", typeof(TextAsset) );
		if( null == textAsset ) { return; }

		string[] names;
		using(var stream = new MemoryStream(textAsset.bytes)) {
			using(var reader = new StreamReader(stream)) {
				string content = reader.ReadToEnd();
				// Splits on either line ending ("\r\n" or "\n"), whatever the platform newline.
				names = content.Split( new string[]{ "\r\n", "\n" }, StringSplitOptions.None );
			}
		}
		
		sAllName = names;
	}
	

	//--------------------------------

	public string RandomAIName() {
		if(sAllName == null) {
			this.parseNameTable();
		}
		
		if(sAllName != null) {
			int countName = sAllName.Length;
			if(sIndexName == -1) {
				// The start is random, then names are handed out in order with wraparound: with 5
				// names the start is 0 to 3 because the last index is excluded, giving for example
				// 3, 4, 0, 1.
				sIndexName = UnityEngine.Random.Range(0, countName-1);
			}
			sIndexName %= countName;
			return sAllName[sIndexName++];
		}
		
		// Without the asset, each call retries loading and returns this fallback.
		return "UNKNOW";
	}
	
	public int GetTotalKilledAgentCount() {
		return PlayerPrefs.GetInt( "TotalKilledAgentCount", 0 );
	}

	public void SetTotalKilledAgentCount( int count ) {
		PlayerPrefs.SetInt( "TotalKilledAgentCount", count );
	}

	public int GetTotalBegunPlayCount() {
		return PlayerPrefs.GetInt( "TotalBegunPlayCount", 0 );
	}

	public void SetTotalBegunPlayCount( int count ) {
		PlayerPrefs.SetInt( "TotalBegunPlayCount", count );
	}
}
