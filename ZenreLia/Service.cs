/*
 * Keeps named settings in the Model table of an SQLite database, one row per settingName holding
 * either an integer settingValue or a string stringsettingValue. addNewSetting looks the name up
 * through ReadRow and either rewrites every matching row through UpdateRow or, when none match,
 * inserts a new row. Every method builds its own Database and takes its Connection, so calls share
 * nothing but the database itself.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using SQLite;

namespace ZenreLia
{
    public class Service
    {

        public void addNewSetting(string name, int value)
        {
            /// Determine if we need to update
            bool NewSetting = true;
            Database db = new Database();
            SQLiteConnection conn = db.Connection;
            // ReadRow already filters on settingName, so with two rows of one name UpdateRow runs
            // twice, and each run sets both rows.
            foreach (Model modelRow in ReadRow(name))
            {
                if(modelRow.settingName == name)
                {
                    UpdateRow(name, value);
                    NewSetting = false;
                }
            }

            /// If We didn't found a name to update make a new value
            if (NewSetting)
            {
                // Query runs the INSERT and its returned list is dropped; only settingValue is
                // given, so the new row's stringsettingValue is not set here.
                conn.Query<Model>("INSERT INTO Model(settingName,settingValue) Values(?,?)", name, value);
                return;
            }
        }
        public void addNewSetting(string name, string value)
        {
            /// Determine if we need to update
            bool NewSetting = true;
            Database db = new Database();
            SQLiteConnection conn = db.Connection;
            foreach (Model modelRow in ReadRow(name))
            {
                if (modelRow.settingName == name)
                {
                    UpdateRow(name, value);
                    NewSetting = false;
                }
            }

            /// If We didn't found a name to update make a new value
            if (NewSetting)
            {
                // Same steps as the int overload, but the string goes into stringsettingValue and
                // settingValue is not given.
                conn.Query<Model>("INSERT INTO Model(settingName,stringsettingValue) Values(?,?)", name, value);
                return;
            }
        }

        public List<Model> ReadRow(string name)
        {
            Database db = new Database();
            SQLiteConnection conn = db.Connection;

            // The name is bound as a ? parameter rather than joined into the SQL text; a name with
            // no row gives an empty list, and addNewSetting then inserts.
            return conn.Query<Model>("SELECT * FROM " + " Model WHERE" + " settingName= ?", name);
        }

        public void DeleteRow(string name)
        {
            Database db = new Database();
            SQLiteConnection conn = db.Connection;

            conn.Query<Model>("DELETE FROM Model WHERE settingName = ?", name);
            
        }

        public void UpdateRow(string name, int value)
        {
            Database db = new Database();
            SQLiteConnection conn = db.Connection;

            // settingName is set to the very name it is matched on, so only the value column
            // changes.
            conn.Query<Model>("UPDATE Model SET settingName = ?, settingValue = ? WHERE settingName = ?", name, value, name);
        }
        public void UpdateRow(string name, string value)
        {
            Database db = new Database();
            SQLiteConnection conn = db.Connection;

            conn.Query<Model>("UPDATE Model SET settingName = ?, stringsettingValue = ? WHERE settingName = ?", name, value, name);
        }

    }
}
