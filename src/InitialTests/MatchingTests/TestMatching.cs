/*
 * Tests fuzzy matching from start to finish. It runs the license check, then writes three name
 * records into an on-drive table. It defines a single fuzzy, case-insensitive criterion on
 * FirstName with level 0.7 and maps both columns into the definitions manager. It then runs the
 * match manager with the table paired against itself and expects two records in both the groups
 * result and the pairs result.
 */
using System;
using System.IO;
using gardelio.Matching;
using gardelio.Data;
using gardelio.Convert;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using gardelio.Licensing;
namespace MatchingTests
{
    [TestClass]
    public class TestMatching
    {
        [TestMethod]
        public void TestMatchManager()
        {
            ApplicationSettings.Load();
            RegistrationWrapper registration = new RegistrationWrapper();

            registration.CustomPathForRegistrationFile = "D:\\API\\registration2\\";

            DateTime date = gardelio.Licensing.RegistrationWrapper.ExpirationDate;
            // active check
            DateTime dt;
            string userDescription;
            // Check returns the active flag and also reports a date through dt and a user
            // description through userDescription.
            bool isActive = Registration.GlobalRegistrationInstance.Check(out dt, out userDescription);


            DataMatching.Matching.MatchSettings matchSettings = new DataMatching.Matching.MatchSettings();
            matchSettings.DataPath = "D:\\API\\Data";
            matchSettings.TempPath = "D:\\API\\Temp";
            matchSettings.Name = "TestEngine";

            string tblName = "Source1";
            // The table's folder sits under DataPath and is named after the engine, so it becomes
            // D:\API\Data\TestEngine.
            string folder = Path.Combine(matchSettings.DataPath, matchSettings.Name);
            MatchEngineSample.MatchingSample.CreateOrClearFolder(folder);
            OnDriveTable table = new OnDriveTable(folder, tblName);
            // With this flag set, the Dispose call at the end of the test also removes the table's
            // files.
            table.ToDeleteFilesAfterClosing = true;

            table.AddField("FirstName", typeof(string), true);
            table.AddField("LastName", typeof(string), true);

            // SetData takes the value, then the row, then the column. Rows 0 to 2 hold the three
            // people, column 0 is FirstName and column 1 is LastName.
            table.SetData("John", 0, 0);
            table.SetData("Smith", 0, 1);

            table.SetData("Joan", 1, 0);
            table.SetData("Smit", 1, 1);

            table.SetData("Anna", 2, 0);
            table.SetData("Taylor", 2, 1);


            MultipleMatchDefinitionsManager mdm = new MultipleMatchDefinitionsManager();
            MatchCriteriaList list = new MatchCriteriaList(0);

            //FirstName
            MatchCriteria criteria = new MatchCriteria();
            
            // Only fuzzy is switched on, along with ignore-case. Exact, numeric and metaphone are
            // switched off, and 0.7 is the required level.
            criteria.Fuzzy = true;
            criteria.AddWeightToFirstLetter = false;
            criteria.Exact = false;
            criteria.Numeric = false;
            criteria.UseMetaphone = false;
            criteria.IgnoreCase = true;
            criteria.Level = 0.7f;
            criteria.GroupLevel = 0.0;
            criteria.MinAllowedLevelInGroup = 0.0;

            criteria.GroupId = -1;
            criteria.CrossColumnGroupId = -1;
            criteria.Weight = 100;
            criteria.MatchingIndex = 0;
            criteria.AbsoluteMatchingIndex = 0;
            // This ties the criterion to the FirstName column of Source1.
            criteria.MapField(tblName, "FirstName");
            list.Add(criteria);
            list.MarkTheFirstFieldInEveryGroup();

            mdm.Add(list);

            AvailableFieldsFromOneTable afft = new AvailableFieldsFromOneTable();
            afft.Table = table;

            FieldMapInfo fm1 = new FieldMapInfo(0);
            fm1.FieldName = "FirstName";
            fm1.TableName = tblName;
            fm1.ColumnTransformation = null;
            // Each FieldIndex matches the column's position from AddField, so FirstName is 0 and
            // LastName is 1.
            fm1.FieldIndex = 0;
            afft.Add(fm1);

            FieldMapInfo fm2 = new FieldMapInfo(0);
            fm2.FieldName = "LastName";
            fm2.TableName = tblName;
            fm2.ColumnTransformation = null;
            fm2.FieldIndex = 1;
            afft.Add(fm2);

            mdm.AvailableFields = new AvailableFields();
            mdm.AvailableFields.TableList.Add(afft);

            MappedFieldsRow mappedFieldsRow = new MappedFieldsRow();
            // Each mapped row maps one field of Source1, so two rows cover the two columns.
            mappedFieldsRow[tblName] = fm1;
            mdm.AvailableFields.MappedFieldsRowList.Add(mappedFieldsRow);

            MappedFieldsRow mappedFieldsRow2 = new MappedFieldsRow();
            mappedFieldsRow2[tblName] = fm2;
            mdm.AvailableFields.MappedFieldsRowList.Add(mappedFieldsRow2);

            // This runs only after every criteria list and mapped row has been added.
            mdm.SetAbsoluteIndices();
            matchSettings.MatchDefinitionManager = mdm;
            matchSettings.Tables.Add(table);
            // The pair (0, 0) uses the first entry in Tables for both sides, so records in the one
            // table are compared with each other.
            matchSettings.SourcePairs.Add(new gardelio.Matching.MatchEngine.DataSourceIndexPair(0, 0));

            DataMatching.Matching.MatchManager matchManager = new DataMatching.Matching.MatchManager(matchSettings);
            matchManager.FindMatches();

            // FindMatches fills this groups table and the pairs table read below through
            // matchSettings.
            OnDriveTable groupsTable = matchSettings.FinalScoresGroupsTable;

            Assert.AreEqual(groupsTable.RecordCount, 2);

            OnDriveTable pairsTable = matchSettings.PairsScoresTable;

            Assert.AreEqual(pairsTable.RecordCount, 2);

            table.Dispose();

        }

    }
}
