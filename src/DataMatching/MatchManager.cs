using System.Data;
using gardelio.Data;
using gardelio.Matching;
using gardelio.Matching.MatchEngine;

namespace DataMatching.Matching
{
    public class MatchSettings
    {
        public string DataPath, Name, TempPath = ApplicationSettings.TempPath;
        public MultipleMatchDefinitionsManager MatchDefinitionManager;
        public List<OnDriveTable> Tables = new();
        public List<DataSourceIndexPair> SourcePairs = new();
        public OnDriveTable PairsScoresTable, FinalScoresGroupsTable;
    }

    public class MatchManager(MatchSettings settings)
    {
        public void FindMatches()
        {
            // Pairs go to the temp folder and groups to the data folder, both under a subfolder
            // named after the settings.
            OnDriveTable pairs = settings.PairsScoresTable = CreateTable(settings.TempPath, "PairsScores");
            OnDriveTable groups = settings.FinalScoresGroupsTable = CreateTable(settings.DataPath, "FinalScoresGroups");
            Dictionary<(int, int), int> groupIds = new();
            foreach (DataSourceIndexPair pair in settings.SourcePairs)
            {
                DataRowCollection rows1 = settings.Tables[pair.First].Rows, rows2 = settings.Tables[pair.Second].Rows;
                for (int record1 = 0; record1 < rows1.Count; record1++)
                {
                    // Within one table, starting after record1 skips self-pairs and visits each
                    // unordered pair once.
                    for (int record2 = pair.First == pair.Second ? record1 + 1 : 0; record2 < rows2.Count; record2++)
                    {
                        double score = settings.MatchDefinitionManager.Score(rows1[record1], rows2[record2]);
                        if (score == double.NegativeInfinity)
                        {
                            continue;
                        }
                        // Every pair adds two rows, so half the row count is a fresh id.
                        int pairId = pairs.Rows.Count / 2;
                        pairs.Rows.Add(pairId, pair.First, record1, score);
                        pairs.Rows.Add(pairId, pair.Second, record2, score);
                        (int, int) key1 = (pair.First, record1), key2 = (pair.Second, record2);
                        // The group of key1, or the new id, absorbs the group of key2. Both
                        // records are relabelled with it, which merges the two groups.
                        int group = groupIds.GetValueOrDefault(key1, pairId), group2 = groupIds.GetValueOrDefault(key2, group);
                        // ToList snapshots the keys before the dictionary is written to.
                        foreach ((int, int) key in groupIds.Keys.Where(key => groupIds[key] == group2).Append(key1).Append(key2).ToList())
                        {
                            groupIds[key] = group;
                        }
                    }
                }
            }
            // The score is the record's best pair score across every pair it appears in.
            foreach (KeyValuePair<(int, int), int> member in groupIds.OrderBy(member => member.Value))
            {
                groups.Rows.Add(member.Value, member.Key.Item1, member.Key.Item2, pairs.Compute("Max(Score)", $"Table = {member.Key.Item1} AND Record = {member.Key.Item2}"));
            }
        }

        private OnDriveTable CreateTable(string path, string name)
        {
            OnDriveTable table = new(Path.Combine(path, settings.Name), name);
            foreach (string field in new[] { "Id", "Table", "Record", "Score" })
            {
                table.AddField(field, field == "Score" ? typeof(double) : typeof(int), false);
            }
            return table;
        }
    }
}
