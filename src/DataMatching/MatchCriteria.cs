using System.Data;
using F23.StringSimilarity;
using gardelio.Convert;
using gardelio.Data;

namespace gardelio.Convert
{
    public delegate string ColumnTransformation(string value);
}

namespace gardelio.Matching
{
    public class MatchCriteria
    {
        public bool Fuzzy, AddWeightToFirstLetter, Exact, Numeric, UseMetaphone, IgnoreCase;
        public float Level;
        public double GroupLevel, MinAllowedLevelInGroup;
        public int GroupId, CrossColumnGroupId, Weight, MatchingIndex, AbsoluteMatchingIndex;
        public string TableName, FieldName;

        public void MapField(string tableName, string fieldName) => (TableName, FieldName) = (tableName, fieldName);

        /// <summary>
        /// Upper-casing both values lets IgnoreCase apply to fuzzy comparison as well as exact
        /// comparison.
        /// </summary>
        public double Score(string value1, string value2)
        {
            if (IgnoreCase)
            {
                (value1, value2) = (value1.ToUpper(), value2.ToUpper());
            }
            // Exact takes precedence over Fuzzy. With a threshold of 1 the Jaro-Winkler prefix
            // boost never applies, since Jaro similarity cannot exceed 1; with 0.7 it applies
            // above that level.
            double similarity = Exact || !Fuzzy ? (value1 == value2 ? 1 : 0) : new JaroWinkler(AddWeightToFirstLetter ? 0.7 : 1).Similarity(value1, value2);
            // A value below Level gives negative infinity, which makes the sum for its whole list
            // negative infinity. Otherwise, for example, similarity 0.9 with Weight 3 gives 2.7.
            return similarity < Level ? double.NegativeInfinity : similarity * Weight;
        }
    }

    public class MatchCriteriaList : List<MatchCriteria>
    {
        public MatchCriteriaList(byte id) { }

        public void MarkTheFirstFieldInEveryGroup() { }
    }

    public class MultipleMatchDefinitionsManager : List<MatchCriteriaList>
    {
        public AvailableFields AvailableFields;

        public void SetAbsoluteIndices()
        {
            foreach (MatchCriteria criteria in this.SelectMany(list => list))
            {
                // FindIndex gives -1 when no mapped row holds this table and field.
                criteria.AbsoluteMatchingIndex = AvailableFields.MappedFieldsRowList.FindIndex(row => row.TryGetValue(criteria.TableName, out FieldMapInfo field) && field.FieldName == criteria.FieldName);
            }
        }

        /// <summary>
        /// Each list gives a weighted mean, and the best list wins. Max throws when the manager
        /// holds no lists.
        /// </summary>
        public double Score(DataRow record1, DataRow record2) => this.Max(list => list.Sum(criteria => criteria.Score(Value(criteria, record1), Value(criteria, record2))) / list.Sum(criteria => criteria.Weight));

        private string Value(MatchCriteria criteria, DataRow record)
        {
            FieldMapInfo field = AvailableFields.MappedFieldsRowList[criteria.AbsoluteMatchingIndex][record.Table.TableName];
            string value = record[field.FieldIndex].ToString();
            // A missing transformation, or one returning null, falls back to the raw value.
            return field.ColumnTransformation?.Invoke(value) ?? value;
        }
    }

    public class FieldMapInfo
    {
        public string FieldName, TableName;
        public ColumnTransformation ColumnTransformation;
        public int FieldIndex;

        public FieldMapInfo(byte tableIndex) { }
    }

    public class MappedFieldsRow : Dictionary<string, FieldMapInfo> { }

    public class AvailableFieldsFromOneTable : List<FieldMapInfo>
    {
        public OnDriveTable Table;
    }

    public class AvailableFields
    {
        public List<AvailableFieldsFromOneTable> TableList = new();
        public List<MappedFieldsRow> MappedFieldsRowList = new();
    }
}

namespace gardelio.Matching.MatchEngine
{
    public record DataSourceIndexPair(int First, int Second);
}
