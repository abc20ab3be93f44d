/*
 * Reads a per-language guide spreadsheet into a dictionary that maps an id to an image name and a
 * text, and answers lookups by id. Awake fills the table once. The folder comes from the language
 * manager at the moment Load runs, so after a language change Load must be called again to pick up
 * the new guide text.
 */
using System.Collections.Generic;

public class GuideManager : Singleton<GuideManager>
{
    protected Dictionary<string, GuideData> _data = new Dictionary<string, GuideData>();

    public string Source
    {
        get
        {
            // Evaluated on every access, so each Load uses whatever localization folder is current
            // at that moment.
            return LangManager.Instance.LocalFolder + "/guideManager";
        }
    }

    public override void Awake()
    {
        base.Awake();
        Load();
    }

    public GuideData GetData(string id)
    {
        // Unknown ids give null rather than throwing, so callers must check the result.
        if (!_data.ContainsKey(id)) return null;
        return _data[id];
    }
    
    public void Load()
    {
        _data.Clear();
        //----------------------------------------------------------------
        List<List<List<string>>> _tabledText = Utils.ReadSpreadsheet(Source);

        // One header row to skip. The counter is shared by all sheets, so only the first row of
        // the first sheet is dropped.
        int numberRow = 1;
        for (int t = 0, tmax = _tabledText.Count; t < tmax; t++)
        {
            for (int i = 0; i < _tabledText[t].Count; i++)
            {
                if (numberRow > 0)
                {
                    numberRow--;
                    continue;
                }

                // Rows need an id, an image and a text cell. Shorter rows are skipped.
                if (_tabledText[t][i].Count < 3) continue;
                string currentData = _tabledText[t][i][0];
                // An empty id leaves only the inner loop, so it ends the current sheet while later
                // sheets are still read.
                if (string.IsNullOrEmpty(currentData)) break;

                GuideData newData = new GuideData
                { 
                    Image = _tabledText[t][i][1],
                    Text = _tabledText[t][i][2]
                };

                // For a repeated id, the earlier row is kept.
                if (!_data.ContainsKey(currentData))
                {
                    _data.Add(currentData, newData);
                }
            }
        }
        //----------------------------------------------------------------
    }
    
    public class GuideData
    {
        public string Image;
        public string Text;
    }
}
