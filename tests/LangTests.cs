// The texts in every language that LangManager names: the game started on a device set to each
// language reads that language's folder, which holds every key of the English tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class LangTests
{
	[Fact]
	public void EveryEnglishKeyIsInEveryLanguagesTables()
	{
		Dictionary<string, string[]> english;
		List<string> guides;
		using (TestGame game = new TestGame().Start())
		{
			english = new Dictionary<string, string[]>(LangManager.Instance.Data);
			guides = Utils.ReadSpreadsheet(GuideManager.Instance.Source)[0].Skip(1).Select(row => row[0]).ToList();
		}

		string before = Environment.GetEnvironmentVariable("LC_ALL");
		List<string> missing = new List<string>();
		try
		{
			foreach (string[] device in new[] { new[] { "de_DE", "DE" }, new[] { "fr_FR", "FR" }, new[] { "it_IT", "IT" }, new[] { "es_ES", "ES" },
				new[] { "pt_BR", "PT-BR" }, new[] { "ru_RU", "RU" }, new[] { "ja_JP", "JA" }, new[] { "zh_CN", "ZH-HANS" }, new[] { "pl_PL", "PL" }, new[] { "ko_KR", "KO" } })
			{
				Environment.SetEnvironmentVariable("LC_ALL", device[0] + ".UTF-8");
				using (TestGame game = new TestGame().Start())
				{
					Assert.Equal(device[1], LangManager.Instance.LanguageCode);
					Dictionary<string, string[]> data = LangManager.Instance.Data;
					foreach (KeyValuePair<string, string[]> row in english)
					{
						// Each text the English row has, the language's row has too.
						if (!data.ContainsKey(row.Key) || row.Value.Where((text, i) => text != "" && (i >= data[row.Key].Length || data[row.Key][i] == "")).Any())
							missing.Add(device[1] + " " + row.Key);
					}
					foreach (string key in guides)
						if (GuideManager.Instance.GetData(key) == null || GuideManager.Instance.GetData(key).Text == "") missing.Add(device[1] + " " + key);
				}
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("LC_ALL", before);
		}
		Assert.Empty(missing);
	}
}
