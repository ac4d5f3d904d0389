/*
 * Stores and reads a time-card log kept in a database file through InTheHand.AdoceNet. The file
 * holds task rows with up to five begin/end time pairs each, named lookup lists, numbered history
 * lists per control, and report templates saved as one row per setting. Task rows cross the class
 * boundary as 17-element string arrays in PTC_TASK column order, with TASK_ID at 0 and END_TIME_5
 * at 16. GoToATask and GetAllTasksForDay read these arrays, and AddNewTask and Update write them.
 * All SQL is built as literal text, with single quotes doubled by FormatForInsertion and date
 * filters written as short-date strings in the current culture. BackupDatabase, RestoreDatabase,
 * ArchiveDatabase and RestoreArchive move rows between the live file and a second file, holding
 * two connections at once.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Collections;
using System.Data.Common;
using InTheHand.AdoceNet;

namespace PocketTimeCard
{
    /// <summary>
    /// Static access to the time-card database whose path comes from the DBPath setting. Each
    /// method opens its own connection and releases it through CloseConnection before returning.
    /// </summary>
    public class TaskDB
    {
        /// <summary>
        /// Reads DBPath anew on each call through a Settings built with DBPath paired with
        /// PTimeCard.cdb, so each call sees whatever Settings holds at that moment. Nearly every
        /// method here calls this, some of them several times per call.
        /// </summary>
        public static string DBName()
        {
            string[,] sSetting = { {"DBPath", "PTimeCard.cdb"}};
            Settings settings = new Settings(sSetting);
            return settings.GetString("DBPath");
        }

        /// <summary>
        /// Moves the live file to sNewPath and records the new path only after File.Move succeeds.
        /// If the move throws, for example because the target exists or the source is missing, the
        /// catch returns false and the setting keeps the old path.
        /// </summary>
        public static bool SetDBName(string sNewPath)
        {
            string[,] sSetting = { {"DBPath", "PTimeCard.cdb"}};
            Settings settings = new Settings(sSetting);
            string sDBPath = settings.GetString("DBPath");
            try
            {
                // Equal paths return true with nothing moved. The comparison is ordinal, so a path
                // that differs only in letter case goes through File.Move.
                if (sDBPath != sNewPath)
                {
                    File.Move(sDBPath, sNewPath);
                    settings.SetValue("DBPath", sNewPath);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creating a TaskDB prepares the live file. CreateDatabase runs only when no file is at
        /// the DBName path. CreateTemplateTable runs on every construction, because it adds a table
        /// that CreateDatabase does not make.
        /// </summary>
        public TaskDB()
        {
            if (!File.Exists(TaskDB.DBName()))
            {
                TaskDB.CreateDatabase(TaskDB.DBName());
            }
            TaskDB.CreateTemplateTable();
        }

        /// <summary>
        /// Builds an empty file holding PTC_TASK, PTC_LOOKUP and PTC_HISTORY and their indexes;
        /// PTC_TEMPLATE comes from CreateTemplateTable instead. An existing file returns at once,
        /// untouched, so BackupDatabase and ArchiveDatabase append to a target that is already
        /// there. There is no catch, so any exception from the create statements reaches the
        /// caller.
        /// </summary>
        public static void CreateDatabase(string sFileName)
        {
            Recordset rs;
            string sCreate;
            Connection cn;

            if (File.Exists(sFileName))
            {
                return;
            }

            // create the database
            rs = new Recordset();
            // Quotes in the path are doubled so the literal stays closed: a path such as
            // My'Data.cdb is sent as 'My''Data.cdb'.
            sCreate = "CREATE DATABASE '" + TaskDB.FormatForInsertion(sFileName) + "'";
            rs.Open(sCreate);
            // The recordset that ran CREATE DATABASE is closed only when its State reports open,
            // then disposed, before a Connection is opened on the new file.
            if (rs.State == (int)ConnectionState.Open)
            {
                rs.Close();
            }
            rs.Dispose();
            rs = null;

            // setup the connection string
            cn = new Connection();
            // The connection opens sFileName, not DBName, so the tables go into the file just
            // created even when it is not the live one.
            cn.Open(sFileName);

            // create the task table
            cn.ExecuteNonQuery("create table PTC_TASK (TASK_ID int, " +
                "TASK_DATE datetime, TASK_DESCRIPTION varchar(100), " +
                "CHARGE varchar(100), CATEGORY varchar(100), " +
                "NOTES text, ELAPSED_TIME varchar(30), " +
                "BEGIN_TIME_1 varchar(8), END_TIME_1 varchar(8), " +
                "BEGIN_TIME_2 varchar(8), END_TIME_2 varchar(8), " +
                "BEGIN_TIME_3 varchar(8), END_TIME_3 varchar(8), " +
                "BEGIN_TIME_4 varchar(8), END_TIME_4 varchar(8), " +
                "BEGIN_TIME_5 varchar(8), END_TIME_5 varchar(8))");

            // insert the index for the task table
            cn.ExecuteNonQuery("create index idxPTC_TASK_TASK_DATE on " +
                               "PTC_TASK (TASK_DATE desc)");

            // create the lookup table
            cn.ExecuteNonQuery("create table PTC_LOOKUP (TASK_TYPE " +
                               "varchar(30), TASK_ABBREVIATION varchar(20), " +
                               "TASK_DESCRIPTION varchar(100))");

            // insert the index for the lookup table
            cn.ExecuteNonQuery("create index idxPTC_LOOKUP_TASK_TYPE on " +
                               "PTC_LOOKUP (TASK_TYPE)");

            // create the history table
            cn.ExecuteNonQuery("create table PTC_HISTORY ( " +
                               "HISTORY_TYPE varchar(30), " +
                               "ITEM_NUMBER int, " +
                               "HISTORY_DESCRIPTION varchar(100))");
            // CloseConnection does not read its second argument, so passing DBName here still
            // closes the connection to sFileName.
            TaskDB.CloseConnection(ref cn, TaskDB.DBName());

        }

        /// <summary>
        /// Adds PTC_TEMPLATE, which holds one row per template setting (name, setting, value), and
        /// its name index to the live file. Any exception from opening or from either statement is
        /// caught and only closes the connection, so it goes no further than this method.
        /// </summary>
        public static void CreateTemplateTable()
        {
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                // create the template table
                cn.ExecuteNonQuery("create table PTC_TEMPLATE (" +
                   "TEMPLATE_NAME varchar(30), " +
                   "SETTING varchar(30), " +
                   "VALUE varchar(100))");

                // insert the index for the template table
                cn.ExecuteNonQuery("create index idxPTC_TEMPLATE_TEMPLATE_NAME " +
                   "on PTC_TEMPLATE (TEMPLATE_NAME)");
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' SQL literal: Bob's becomes
        /// Bob''s. Null comes back as null, and C# string concatenation turns that into nothing, so
        /// a null value is stored as ''. It is also applied to numeric text such as ids, where it
        /// changes nothing.
        /// </summary>
        public static string FormatForInsertion(string sValue)
        {
            if (sValue == null)
            {
                return sValue;
            }
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Copies every row of PTC_TASK, PTC_LOOKUP and PTC_HISTORY from the live file into
        /// sDBName, creating that file first when missing. PTC_TEMPLATE is not copied. Rows are
        /// only inserted, never deleted, so backing up twice into one file holds each row twice. cn
        /// writes the target and cn2 reads the live file. With no catch, any exception reaches the
        /// caller.
        /// </summary>
        public static void BackupDatabase(string sDBName)
        {
            Recordset rs;
            Connection cn;
            Connection cn2;
            string sCommand;
            string sValues;

            TaskDB.CreateDatabase(sDBName);
            cn = new Connection();
            cn2 = new Connection();
            cn.Open(sDBName);
            cn2.Open(TaskDB.DBName());

            // Pull the task data
            rs = cn2.Execute("select * from PTC_TASK");
            // One builder is reused for every task row; Remove(0, Length) empties it first so each
            // statement carries exactly one row.
            StringBuilder sbSQL = new StringBuilder(1000);

            // Rows are copied only when the recordset came back open and not at EOF; an empty
            // table yields no inserts.
            if (rs.State == (int)ConnectionState.Open)
            {
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        sbSQL.Remove(0, sbSQL.Length);
                        sbSQL.Append("insert into PTC_TASK (" +
                            "TASK_ID, " +
                            "TASK_DATE, " +
                            "TASK_DESCRIPTION, " +
                            "CHARGE, " +
                            "CATEGORY, " +
                            "NOTES, " +
                            "ELAPSED_TIME, " +
                            "BEGIN_TIME_1, " +
                            "END_TIME_1, " +
                            "BEGIN_TIME_2, " +
                            "END_TIME_2, " +
                            "BEGIN_TIME_3, " +
                            "END_TIME_3, " +
                            "BEGIN_TIME_4, " +
                            "END_TIME_4, " +
                            "BEGIN_TIME_5, " +
                            "END_TIME_5) ");
                        sbSQL.Append("values (");
                        // TASK_ID is the one unquoted value, so the text after it is ,' which
                        // opens the quoted date.
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["TASK_ID"].Value.ToString()));
                        sbSQL.Append(",'");
                        // TASK_DATE is parsed and written back as a short date in the current
                        // culture, so any time of day is dropped and the copy holds the date part
                        // only.
                        sbSQL.Append(DateTime.Parse(fc["TASK_DATE"].Value.ToString()).ToShortDateString());
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["TASK_DESCRIPTION"].Value.ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["CHARGE"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["CATEGORY"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["NOTES"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["ELAPSED_TIME"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["BEGIN_TIME_1"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["END_TIME_1"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["BEGIN_TIME_2"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["END_TIME_2"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["BEGIN_TIME_3"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["END_TIME_3"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["BEGIN_TIME_4"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["END_TIME_4"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["BEGIN_TIME_5"].ToString()));
                        sbSQL.Append("','");
                        sbSQL.Append(TaskDB.FormatForInsertion(fc["END_TIME_5"].ToString()));
                        sbSQL.Append("')");

                        cn.ExecuteNonQuery(sbSQL.ToString());
                    }
                }
                if (rs.State == (int)ConnectionState.Open)
                {
                    rs.Close();
                }
            }

            // pull the lookup data            
            rs = cn2.Execute("select * from PTC_LOOKUP");
            // The column list stays fixed for the table, and each row supplies only its values
            // clause.
            sCommand = "insert into PTC_LOOKUP (" +
                "TASK_TYPE, " +
                "TASK_ABBREVIATION, " +
                "TASK_DESCRIPTION) ";
            sValues = String.Empty;
            if (rs.State == (int)ConnectionState.Open)
            {
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        sValues = "values ('" + 
                                    TaskDB.FormatForInsertion(fc["TASK_TYPE"].Value.ToString()) + 
                                    "','" + 
                                    TaskDB.FormatForInsertion(fc["TASK_ABBREVIATION"].ToString()) + 
                                    "','" + 
                                    TaskDB.FormatForInsertion(fc["TASK_DESCRIPTION"].Value.ToString()) + 
                                    "')";
                        cn.ExecuteNonQuery(sCommand + sValues);
                    }
                }
                if (rs.State == (int)ConnectionState.Open)
                {
                    rs.Close();
                }
            }

            // pull the history data            
            rs = cn2.Execute("select * from PTC_HISTORY");
            sCommand = "insert into PTC_HISTORY (" +
                "HISTORY_TYPE, " +
                "ITEM_NUMBER, " +
                "HISTORY_DESCRIPTION) ";
            sValues = String.Empty;
            if (rs.State == (int)ConnectionState.Open)
            {
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        // ITEM_NUMBER is numeric, so it sits unquoted between the two quoted text
                        // values.
                        sValues = "values ('" +
                                    TaskDB.FormatForInsertion(fc["HISTORY_TYPE"].Value.ToString()) +
                                    "'," +
                                    TaskDB.FormatForInsertion(fc["ITEM_NUMBER"].Value.ToString()) +
                                    ",'" +
                                    TaskDB.FormatForInsertion(fc["HISTORY_DESCRIPTION"].Value.ToString()) +
                                    "')";
                        cn.ExecuteNonQuery(sCommand + sValues);
                    }
                }
                if (rs.State == (int)ConnectionState.Open)
                {
                    rs.Close();
                }
            }
            rs.Dispose();
            rs = null;
            // The target connection closes first, then the live one; CloseConnection ignores the
            // name argument, so it does not choose which file is closed.
            TaskDB.CloseConnection(ref cn, sDBName);
            TaskDB.CloseConnection(ref cn2, TaskDB.DBName());
        }

        /// <summary>
        /// Replaces the live PTC_TASK, PTC_LOOKUP and PTC_HISTORY rows with those in the file
        /// sDBName, and returns true once the copy commits. Templates are left alone. Any
        /// exception, including a missing or unreadable backup, is caught and returns false. Reads
        /// go through cn on the backup and writes through cn2 on the live file.
        /// </summary>
        public static bool RestoreDatabase(string sDBName)
        {
            Connection cn = new Connection();
            Connection cn2 = new Connection();
            Recordset rs;
            Recordset rsLk;
            Recordset rsHs;
            string sCommand;
            string sValues;
            try
            {
                // Pull the task data
                cn.Open(sDBName);
                rs = cn.Execute("select " +
                                    "TASK_ID, " +
                                    "TASK_DATE, " +
                                    "TASK_DESCRIPTION, " +
                                    "CHARGE, " +
                                    "CATEGORY, " +
                                    "NOTES, " +
                                    "ELAPSED_TIME, " +
                                    "BEGIN_TIME_1, " +
                                    "END_TIME_1, " +
                                    "BEGIN_TIME_2, " +
                                    "END_TIME_2, " +
                                    "BEGIN_TIME_3, " +
                                    "END_TIME_3, " +
                                    "BEGIN_TIME_4, " +
                                    "END_TIME_4, " +
                                    "BEGIN_TIME_5, " +
                                    "END_TIME_5 " +
                                    "from PTC_TASK");

                // Pull the lookup data
                rsLk = cn.Execute("select TASK_TYPE, TASK_ABBREVIATION, TASK_DESCRIPTION from PTC_LOOKUP");

                // Pull the history data
                rsHs = cn.Execute("select HISTORY_TYPE, ITEM_NUMBER, HISTORY_DESCRIPTION from PTC_HISTORY");

                // All three source recordsets are opened before the live file is touched, so a
                // backup that cannot be read returns false with nothing deleted. The wipe and the
                // copy are one transaction: a row that fails leaves the live data as it was.
                cn2.Open(TaskDB.DBName());
                cn2.ExecuteNonQuery("begin transaction");

                // wipe then restore the task data
                cn2.ExecuteNonQuery("delete from PTC_TASK");
                sCommand = "insert into PTC_TASK (" +
                    "TASK_ID, " +
                    "TASK_DATE, " +
                    "TASK_DESCRIPTION, " +
                    "CHARGE, " +
                    "CATEGORY, " +
                    "NOTES, " +
                    "ELAPSED_TIME, " +
                    "BEGIN_TIME_1, " +
                    "END_TIME_1, " +
                    "BEGIN_TIME_2, " +
                    "END_TIME_2, " +
                    "BEGIN_TIME_3, " +
                    "END_TIME_3, " +
                    "BEGIN_TIME_4, " +
                    "END_TIME_4, " +
                    "BEGIN_TIME_5, " +
                    "END_TIME_5) ";
                sValues = String.Empty;
                // A closed or empty source table still has its live rows deleted above, so
                // restoring from a backup with no tasks leaves none.
                if (rs.State == (int)ConnectionState.Open)
                {
                    if (!rs.EOF)
                    {
                        foreach (FieldCollection fc in rs)
                        {
                            sValues = "values (" +
                                TaskDB.FormatForInsertion(fc["TASK_ID"].Value.ToString()) +
                                ",'" + 
                                DateTime.Parse(fc["TASK_DATE"].Value.ToString()).ToShortDateString() +
                                "','" +
                                TaskDB.FormatForInsertion(fc["TASK_DESCRIPTION"].Value.ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["CHARGE"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["CATEGORY"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["NOTES"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["ELAPSED_TIME"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["BEGIN_TIME_1"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["END_TIME_1"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["BEGIN_TIME_2"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["END_TIME_2"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["BEGIN_TIME_3"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["END_TIME_3"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["BEGIN_TIME_4"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["END_TIME_4"].ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["BEGIN_TIME_5"].ToString()) + 
                                "','" +
                                TaskDB.FormatForInsertion(fc["END_TIME_5"].ToString()) +
                                "')";
                            cn2.ExecuteNonQuery(sCommand + sValues);
                        }
                    }
                }
                // Each source recordset is closed and disposed as soon as its table has been
                // written, before the next table is wiped.
                if (rs.State == (int)ConnectionState.Open)
                {
                    rs.Close();
                }
                rs.Dispose();
                rs = null;

                // wipe then restore the lookup data
                cn2.ExecuteNonQuery("delete from PTC_LOOKUP");
                sCommand = "insert into PTC_LOOKUP (" +
                                            "TASK_TYPE, " +
                                            "TASK_ABBREVIATION, " +
                                            "TASK_DESCRIPTION) ";
                sValues = string.Empty;
                if (rsLk.State == (int)ConnectionState.Open)
                {
                    if (!rsLk.EOF)
                    {
                        foreach (FieldCollection fc in rsLk)
                        {
                            sValues = "values ('" +
                                TaskDB.FormatForInsertion(fc["TASK_TYPE"].Value.ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["TASK_ABBREVIATION"].Value.ToString()) +
                                "','" +
                                TaskDB.FormatForInsertion(fc["TASK_DESCRIPTION"].Value.ToString()) +
                                "')";
                            cn2.ExecuteNonQuery(sCommand + sValues);
                        }
                    }
                }
                if (rsLk.State == (int)ConnectionState.Open)
                {
                    rsLk.Close();
                }
                rsLk.Dispose();
                rsLk = null;
                // wipe then restore the history data
                cn2.ExecuteNonQuery("delete from PTC_HISTORY");
                sCommand = "insert into PTC_HISTORY (HISTORY_TYPE, ITEM_NUMBER, HISTORY_DESCRIPTION) ";
                sValues = string.Empty;
                if (rsHs.State == (int)ConnectionState.Open)
                {
                    if (!rsHs.EOF)
                    {
                        foreach (FieldCollection fc in rsHs)
                        {
                            sValues = "values ('" +
                                    TaskDB.FormatForInsertion(fc["HISTORY_TYPE"].Value.ToString()) +
                                    "'," +
                                    TaskDB.FormatForInsertion(fc["ITEM_NUMBER"].Value.ToString()) +
                                    ",'" +
                                    TaskDB.FormatForInsertion(fc["HISTORY_DESCRIPTION"].Value.ToString()) +
                                    "')";
                            cn2.ExecuteNonQuery(sCommand + sValues);
                        }
                    }
                }
                if (rsHs.State == (int)ConnectionState.Open)
                {
                    rsHs.Close();
                }
                rsHs.Dispose();
                rsHs = null;
                // The commit runs only after all three tables are written; true is returned after
                // both connections are closed.
                cn2.ExecuteNonQuery("commit transaction");
                TaskDB.CloseConnection(ref cn, sDBName);
                TaskDB.CloseConnection(ref cn2, TaskDB.DBName());
                return true;
            }
            catch
            {
                // Closing the live file's connection rolls back an unfinished restore.
                TaskDB.CloseConnection(ref cn, sDBName);
                TaskDB.CloseConnection(ref cn2, TaskDB.DBName());
                return false;
            }
        }

        /// <summary>
        /// Returns the tasks dated dtDay as rows of 17 strings in PTC_TASK column order, sorted by
        /// TASK_ID, or null when the day has none. The day is matched by its short-date text in the
        /// current culture. There is no catch, so a failed open or query reaches the caller.
        /// </summary>
        public static string[,] GetAllTasksForDay(DateTime dtDay)
        {
            Connection cn = new Connection();
            Recordset rs = null;
            cn.Open(TaskDB.DBName());
            StringBuilder sbCmd = new StringBuilder("select * from PTC_TASK where TASK_DATE = '", 100);
            sbCmd.Append(dtDay.ToShortDateString());
            sbCmd.Append("' order by TASK_ID");
            rs = cn.Execute(sbCmd.ToString());
            // Starts as one row of 17 columns. Before row i is filled, ArrayFunctions.AddRow is
            // handed i + 1 and its result replaces sList.
            string[,] sList = new string[1, 17];
            if (!rs.EOF)
            {
                int i = 0;
                foreach (FieldCollection fc in rs)
                {
                    sList = ArrayFunctions.AddRow(sList, i + 1);
                    // Each column k of the row takes field k, so the order of these assignments
                    // does not matter; only the paired indexes must stay equal.
                    sList[i, 0] = fc[0].ToString();
                    sList[i, 2] = fc[2].ToString();
                    sList[i, 4] = fc[4].ToString();
                    sList[i, 3] = fc[3].ToString();
                    sList[i, 6] = fc[6].ToString();
                    sList[i, 5] = fc[5].ToString();
                    sList[i, 1] = fc[1].ToString();
                    sList[i, 7] = fc[7].ToString();
                    sList[i, 9] = fc[9].ToString();
                    sList[i, 11] = fc[11].ToString();
                    sList[i, 13] = fc[13].ToString();
                    sList[i, 15] = fc[15].ToString();
                    sList[i, 8] = fc[8].ToString();
                    sList[i, 10] = fc[10].ToString();
                    sList[i, 12] = fc[12].ToString();
                    sList[i, 14] = fc[14].ToString();
                    sList[i, 16] = fc[16].ToString();
                    i++;
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return sList;
            }
            if (rs != null)
            {
                if (rs.State == (int)ConnectionState.Open)
                {
                    rs.Close();
                }
                rs.Dispose();
                rs = null;
            }
            TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            // Null, not an empty array, marks a day with no tasks, so callers must test for it
            // before indexing.
            return null;
        }

        /// <summary>
        /// Fetches the task with TaskID as 17 strings in column order. When no row matches, every
        /// element stays null, and RestoreArchive reads element 0 to tell a free id from a taken
        /// one. When the open or query throws, null itself is returned. If several rows share the
        /// id, only the first is read.
        /// </summary>
        public static string[] GoToATask(int TaskID)
        {
            Connection cn = new Connection();
            Recordset rs = null;

            try
            {
                cn.Open(TaskDB.DBName());
                string[] sResult = new string[17];
                // TaskID is an int, so it goes into the statement unquoted and needs no escaping.
                rs = cn.Execute("select * from PTC_TASK where TASK_ID = " + TaskID.ToString());
                if (!rs.EOF)
                {
                    // Fields are read by position 0 to 16, so the result follows the column order
                    // that CreateDatabase gives PTC_TASK.
                    for (int i = 0; i < 17; i++)
                    {
                        sResult[i] = rs.Fields[i].ToString();
                    }
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return sResult;
            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return null;
            }
        }

        /// <summary>
        /// Inserts a task under the next id from GetNextValue and returns that id as text.
        /// NewRowData[0] is ignored; elements 1 to 16 fill TASK_DATE through END_TIME_5. The array
        /// therefore needs at least 17 elements, or the index error lands in the catch and an empty
        /// string comes back.
        /// </summary>
        public static string AddNewTask(string[] NewRowData)
        {
            string NewPK = string.Empty;
            Connection cn = new Connection();
            try
            {
                // GetNextValue returns -1 on failure; then nothing is saved.
                int iNewPK = TaskDB.GetNextValue();
                if (iNewPK == -1)
                    return string.Empty;
                NewPK = iNewPK.ToString();
                // NewRowData[1] is stored as the caller's date text, quoted as given. The backup
                // and restore paths, by contrast, reparse the date.
                string sInsert = "Insert into PTC_TASK (TASK_ID, TASK_DATE, TASK_DESCRIPTION, CHARGE, " +
                                      "CATEGORY, NOTES, ELAPSED_TIME, BEGIN_TIME_1, END_TIME_1, " +
                                      "BEGIN_TIME_2, END_TIME_2, BEGIN_TIME_3, END_TIME_3, " +
                                      "BEGIN_TIME_4, END_TIME_4, BEGIN_TIME_5, END_TIME_5) Values (" + NewPK + ",'" +
                                      TaskDB.FormatForInsertion(NewRowData[1]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[2]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[3]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[4]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[5]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[6]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[7]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[8]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[9]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[10]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[11]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[12]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[13]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[14]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[15]) + "','" +
                                      TaskDB.FormatForInsertion(NewRowData[16]) + "')";
                // The connection opens only after the id is fetched and the statement is built,
                // because GetNextValue opens and closes its own connection to the same file.
                cn.Open(TaskDB.DBName());
                cn.ExecuteNonQuery(sInsert);
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return NewPK;
            }
            catch (Exception)
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                // No id when the insert threw: no task was saved.
                return string.Empty;
            }
        }

        /// <summary>
        /// Closes and disposes the connection and clears the caller's variable through ref.
        /// dbName is not read.
        /// </summary>
        private static void CloseConnection(ref Connection cn, string dbName)
        {
            // A null connection is skipped, so a second call on the same variable, which this call
            // sets to null, does nothing.
            if (cn != null)
            {
                // Only an open connection is closed, but every non-null one is disposed.
                if (cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }
                cn.Dispose();
                cn = null;
            }
        }

        /// <summary>
        /// Returns one more than the highest TASK_ID: with ids 3, 7 and 5, the descending query
        /// puts 7 first and the result is 8. An empty table gives 1, and -1 is returned when the
        /// open, the query or int.Parse of the id throws. Each call reads the table afresh, so two
        /// calls with no insert between them return the same value.
        /// </summary>
        public static int GetNextValue()
        {
            string strSQL;
            Recordset rs = null;
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                strSQL = "select TASK_ID from PTC_TASK order by TASK_ID desc";
                rs = cn.Execute(strSQL);
                int val = 1;
                if (!rs.EOF)
                {
                    // MoveFirst places the cursor on the top row of the descending order, which
                    // holds the largest id.
                    rs.MoveFirst();
                    val = int.Parse(rs.Fields["TASK_ID"].ToString()) + 1;
                }
                if (rs.State == (int)ConnectionState.Open)
                {
                    rs.Close();
                }
                rs.Dispose();
                rs = null;
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return val;
            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return -1;
            }
        }

        /// <summary>
        /// Replaces the task whose id is in rs[0] with the 17 values in rs, by deleting every row
        /// with that id and inserting the new one. The statement is built from the array outside
        /// the try, so an array with fewer than 17 elements throws to the caller. Failures inside
        /// the try are caught, and the caller gets no sign of them.
        /// </summary>
        public static void Update(string[] rs)
        {
            string strSQL = "Insert into PTC_TASK (TASK_ID, TASK_DATE, TASK_DESCRIPTION, CHARGE, " +
                                "CATEGORY, NOTES, ELAPSED_TIME, BEGIN_TIME_1, END_TIME_1, " +
                                "BEGIN_TIME_2, END_TIME_2, BEGIN_TIME_3, END_TIME_3, " +
                                "BEGIN_TIME_4, END_TIME_4, BEGIN_TIME_5, END_TIME_5) Values (" +
                                TaskDB.FormatForInsertion(rs[0]) + ",'" +
                                TaskDB.FormatForInsertion(rs[1]) + "','" +
                                TaskDB.FormatForInsertion(rs[2]) + "','" +
                                TaskDB.FormatForInsertion(rs[3]) + "','" +
                                TaskDB.FormatForInsertion(rs[4]) + "','" +
                                TaskDB.FormatForInsertion(rs[5]) + "','" +
                                TaskDB.FormatForInsertion(rs[6]) + "','" +
                                TaskDB.FormatForInsertion(rs[7]) + "','" +
                                TaskDB.FormatForInsertion(rs[8]) + "','" +
                                TaskDB.FormatForInsertion(rs[9]) + "','" +
                                TaskDB.FormatForInsertion(rs[10]) + "','" +
                                TaskDB.FormatForInsertion(rs[11]) + "','" +
                                TaskDB.FormatForInsertion(rs[12]) + "','" +
                                TaskDB.FormatForInsertion(rs[13]) + "','" +
                                TaskDB.FormatForInsertion(rs[14]) + "','" +
                                TaskDB.FormatForInsertion(rs[15]) + "','" +
                                TaskDB.FormatForInsertion(rs[16]) + "')";
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                // Delete then insert the new data, in one transaction: when the insert fails,
                // closing the connection rolls the delete back and the old row stays.
                cn.ExecuteNonQuery("begin transaction");
                // rs[0] is parsed as an int before the delete runs, so a non-numeric id throws
                // here, after begin transaction. The catch then closes the connection with nothing
                // deleted.
                cn.ExecuteNonQuery("delete PTC_TASK where TASK_ID=" + int.Parse(rs[0].ToString()).ToString());
                cn.ExecuteNonQuery(strSQL);
                cn.ExecuteNonQuery("commit transaction");
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Removes every row with iTaskID; an id with no row changes nothing. Any exception is
        /// caught, so the caller cannot tell whether the delete ran. ArchiveDatabase calls this
        /// once per archived row.
        /// </summary>
        public static void Delete(int iTaskID)
        {
            Connection cn = new Connection();
            try
            {
                string strSQL = "delete PTC_TASK where TASK_ID=" + iTaskID.ToString();
                cn.Open(TaskDB.DBName());
                cn.ExecuteNonQuery(strSQL);
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Fills sList in place for the history list named by sControlName: each row's ITEM_NUMBER
        /// picks the slot, and HISTORY_DESCRIPTION goes into it. Slots with no row keep whatever
        /// the caller put there. An ITEM_NUMBER outside the array throws into the catch, which
        /// keeps the slots filled so far. SetHistoryValues writes items under these same indexes.
        /// </summary>
        public static void GetHistoryValues(string sControlName, ref string[] sList)
        {
            Recordset rs = null;
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                string sSQL = "select ITEM_NUMBER, " +
                              "HISTORY_DESCRIPTION " +
                              "from PTC_HISTORY " +
                              "where HISTORY_TYPE = '" + TaskDB.FormatForInsertion(sControlName) + "' order by ITEM_NUMBER";
                rs = cn.Execute(sSQL);
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        sList[int.Parse(fc["ITEM_NUMBER"].Value.ToString())] = fc["HISTORY_DESCRIPTION"].ToString();
                    }
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Replaces the stored list for sControlName with sValues from index iStart on. With five
        /// values and iStart 1, items 1 to 4 are saved and slot 0 is not; an iStart at or past the
        /// length only deletes. There is no transaction, so an insert that throws leaves the old
        /// list gone and only the earlier items written. The catch hides the error.
        /// </summary>
        public static void SetHistoryValues(string sControlName, string[] sValues, int iStart)
        {
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                // start by deleting the values for this control
                string sSQL = "delete from PTC_HISTORY where " +
                              "HISTORY_TYPE = '" + TaskDB.FormatForInsertion(sControlName) + "'";
                cn.ExecuteNonQuery(sSQL);
                // now re-insert the new values
                for (int i = iStart; i < sValues.Length; i++)
                {
                    sSQL = "insert into PTC_HISTORY (ITEM_NUMBER, HISTORY_DESCRIPTION, HISTORY_TYPE) ";
                    // i is both the array index and the stored ITEM_NUMBER, which lets
                    // GetHistoryValues put each description back into the slot it came from.
                    sSQL = sSQL + "values (" +
                        TaskDB.FormatForInsertion(i.ToString()) + ",'" +
                        TaskDB.FormatForInsertion(sValues[i]) + "','" +
                        TaskDB.FormatForInsertion(sControlName) +
                        "')";
                    cn.ExecuteNonQuery(sSQL);
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Returns the lookup pairs for sLookupType as string[2] arrays, abbreviation first and
        /// description second. iSortColumn 1 sorts by abbreviation, and any other value sorts by
        /// description. No rows gives an empty list, but any exception gives null, so callers must
        /// tell the two apart.
        /// </summary>
        public static ArrayList GetLookupValues(string sLookupType, int iSortColumn)
        {
            string sSQL = String.Empty;
            Connection cn = new Connection();
            Recordset rs = null;
            string[] sValues = { String.Empty, String.Empty };
            ArrayList sList = new ArrayList();
            try
            {
                cn.Open(TaskDB.DBName());
                if (iSortColumn == 1)
                {
                    sSQL = "select TASK_ABBREVIATION, " +
                            "TASK_DESCRIPTION " + 
                            "from PTC_LOOKUP " + 
                            "where TASK_TYPE = '" + TaskDB.FormatForInsertion(sLookupType) + 
                            "' order by TASK_ABBREVIATION";
                }
                else
                {
                    sSQL = "select TASK_ABBREVIATION, " +
                            "TASK_DESCRIPTION " +
                            "from PTC_LOOKUP " +
                            "where TASK_TYPE = '" + TaskDB.FormatForInsertion(sLookupType) +
                            "' order by TASK_DESCRIPTION";
                }
                rs = cn.Execute(sSQL);
                while (!rs.EOF)
                {
                    // A new array is made for each row because the list keeps references; reusing
                    // one array would leave every entry holding the last row.
                    sValues = new string[2];
                    sValues[0] = rs.Fields[0].ToString();
                    sValues[1] = rs.Fields[1].ToString();
                    sList.Add(sValues);
                    rs.MoveNext();
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                // The connection is closed inline here, with the same steps CloseConnection uses.
                if (cn != null)
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                    cn.Dispose();
                    cn = null;
                }
                return sList;

            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                if (cn != null)
                {
                    if (cn.State == ConnectionState.Open)
                    {
                        cn.Close();
                    }
                    cn.Dispose();
                    cn = null;
                }
                return null;
            }
        }

        /// <summary>
        /// A null sAbbreviation deletes the whole list for sLookupType. Any other value, an empty
        /// string included, deletes only the rows with that exact abbreviation. Exceptions are
        /// caught and only close the connection.
        /// </summary>
        public static void DeleteLookupValues(string sLookupType, string sAbbreviation)
        {
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                // delete the values for the lookup type and if sAbbreviation
                // is not null, then only the selected value.
                string sSQL;
                if (sAbbreviation == null)
                {
                    sSQL = "delete from PTC_LOOKUP " +
                            "where TASK_TYPE = '" + TaskDB.FormatForInsertion(sLookupType) + "'";
                }
                else
                {
                    sSQL = "delete from PTC_LOOKUP " +
                           "where TASK_TYPE = '" + TaskDB.FormatForInsertion(sLookupType) + "' and " +
                           "TASK_ABBREVIATION = '" + TaskDB.FormatForInsertion(sAbbreviation) + "'";
                }
                cn.ExecuteNonQuery(sSQL);
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Appends each string[2] in arValues as an abbreviation and description under sLookupType.
        /// Nothing is removed first, so a list saved twice holds every pair twice unless
        /// DeleteLookupValues clears the type beforehand. An element that is not a string array, or
        /// a null part, throws into the catch, and the pairs saved before it stay.
        /// </summary>
        public static void SetLookupValues(string sLookupType, ArrayList arValues)
        {
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                string[] sValues = {String.Empty, String.Empty};
                // now insert the new values
                for (int i = 0; i < arValues.Count; i++)
                {
                    sValues = (string[])arValues[i];
                    string sSQL = "insert into PTC_LOOKUP (" +
                                  "TASK_ABBREVIATION, " +
                                  "TASK_DESCRIPTION, " +
                                  "TASK_TYPE) ";
                    sSQL = sSQL + "values ('" +
                        TaskDB.FormatForInsertion(sValues[0].ToString()) + "','" +
                        TaskDB.FormatForInsertion(sValues[1].ToString()) + "','" +
                        TaskDB.FormatForInsertion(sLookupType) + "')";
                    cn.ExecuteNonQuery(sSQL);
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Lists each distinct CHARGE used by tasks dated dtStart through dtEnd, both days
        /// included, in the order first met. Contains compares strings exactly, so values that
        /// differ only in letter case are listed separately. On an exception, the list gathered so
        /// far is returned rather than null.
        /// </summary>
        public static ArrayList GetActiveProjects(DateTime dtStart, DateTime dtEnd)
        {
            ArrayList sResults = new ArrayList();
            Connection cn = new Connection();
            Recordset rs = new Recordset();
            try
            {
                cn.Open(TaskDB.DBName());
                // The bounds are short-date strings in the current culture, compared against the
                // datetime column.
                rs = cn.Execute("select CHARGE from PTC_TASK " +
                    "where TASK_DATE >='" + dtStart.ToShortDateString() +
                    "' and TASK_DATE <='" + dtEnd.ToShortDateString() + "'");
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        if (!sResults.Contains(fc["CHARGE"].ToString()))
                        {
                            sResults.Add(fc["CHARGE"].ToString());
                        }
                    }
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return sResults;
            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return sResults;
            }
        }

        /// <summary>
        /// Works like GetActiveProjects but collects the distinct CATEGORY values over the same
        /// inclusive date range, with the same partial result on failure.
        /// </summary>
        public static ArrayList GetActiveCategories(DateTime dtStart, DateTime dtEnd)
        {
            ArrayList sResults = new ArrayList();
            Connection cn = new Connection();
            Recordset rs = new Recordset();
            try
            {
                cn.Open(TaskDB.DBName());
                rs = cn.Execute("select CATEGORY from PTC_TASK " +
                    "where TASK_DATE >='" + dtStart.ToShortDateString() +
                    "' and TASK_DATE <='" + dtEnd.ToShortDateString() + "'");
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        if (!sResults.Contains(fc["CATEGORY"].ToString()))
                        {
                            sResults.Add(fc["CATEGORY"].ToString());
                        }
                    }
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return sResults;
            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return sResults;
            }
        }

        /// <summary>
        /// Builds report rows for tasks dated dtBegin through dtEnd. Each row is a string array
        /// holding description, charge, category and notes, followed by eleven slots per day: the
        /// elapsed time, then five begin/end pairs. Tasks that share all four leading fields fill
        /// one row across the days. A second task for the same group on the same day starts another
        /// row. There is no catch, so any exception reaches the caller.
        /// </summary>
        public static ArrayList GetPivotTable(DateTime dtBegin, DateTime dtEnd)
        {
            ArrayList arResults = new ArrayList();
            string[] sValues;

            TimeSpan tsDays;
            string sSQLString;

            int iIndex;

            Connection cn = new Connection();
            cn.Open(TaskDB.DBName());

            // Whole days between the dates; a begin after the end gives no rows.
            tsDays = dtEnd.Date - dtBegin.Date;

            // make an array of strings 4 columns plus eleven per day
            sValues = new string[4 + Math.Max(int.Parse(tsDays.TotalDays.ToString()), 0) * 11];
            // set up our result set with all of the tasks
            sSQLString = "select TASK_DESCRIPTION, CHARGE, CATEGORY, NOTES " +
                                " from PTC_TASK where ";
            // The outer query only reveals which groups occur in the range; the values placed in
            // rows come from the per-group query below.
            sSQLString = sSQLString +
                "TASK_DATE >= '" + dtBegin.ToShortDateString() +
                "' and TASK_DATE <= '" + dtEnd.ToShortDateString() + "' " +
                "order by TASK_DESCRIPTION, CHARGE, CATEGORY, NOTES";
            Recordset rs = cn.Execute(sSQLString);

            if (!rs.EOF)
            {
                string sPreviousDescription = String.Empty;
                string sPreviousCharge = String.Empty;
                string sPreviousCategory = String.Empty;
                string sPreviousNotes = String.Empty;

                foreach (FieldCollection fc1 in rs)
                {
                    // The outer rows are sorted by all four fields, so a change in any of them marks
                    // a new group. Each new group gets its own query for all of its rows in the
                    // range.
                    if (sPreviousDescription != fc1[0].ToString() ||
                        sPreviousCharge != fc1[1].ToString() ||
                        sPreviousCategory != fc1[2].ToString() ||
                        sPreviousNotes != fc1[3].ToString())
                    {
                        // All four fields are matched exactly, with quotes doubled, together with
                        // the same inclusive date range.
                        sSQLString = "select * from PTC_TASK where ";
                        sSQLString +=
                            fc1["TASK_DESCRIPTION"].ToString() == String.Empty ?
                            " TASK_DESCRIPTION=''" :
                            "TASK_DESCRIPTION='" + TaskDB.FormatForInsertion(fc1["TASK_DESCRIPTION"].ToString()) + "'";
                        sSQLString +=
                            fc1["CHARGE"].ToString() == String.Empty ?
                            " and CHARGE=''" :
                            " and CHARGE='" + TaskDB.FormatForInsertion(fc1["CHARGE"].ToString()) + "'";
                        sSQLString +=
                            fc1["CATEGORY"].ToString() == String.Empty ?
                            " and CATEGORY=''" :
                            " and CATEGORY='" + TaskDB.FormatForInsertion(fc1["CATEGORY"].ToString()) + "'";
                        sSQLString +=
                            fc1["NOTES"].ToString() == String.Empty ?
                            " and NOTES=''" :
                            " and NOTES='" + TaskDB.FormatForInsertion(fc1["NOTES"].ToString()) + "'";

                        sSQLString = sSQLString +
                            " and TASK_DATE >= '" + dtBegin.ToShortDateString() + "'";
                        sSQLString = sSQLString +
                            " and TASK_DATE <= '" + dtEnd.ToShortDateString() + "'";
                        sSQLString = sSQLString +
                            " order by TASK_DATE, ELAPSED_TIME";
                        // Every query shares the one connection opened at the top, which stays
                        // open until the outer loop ends.
                        Recordset rs1 = cn.Execute(sSQLString);
                        if (!rs1.EOF)
                        {
                            // Row length is 4 plus 11 per day, with the days counted inclusively.
                            // From a Monday to the Wednesday, TotalDays is 2, giving 4 + 3 * 11 =
                            // 37 slots. All slots are set to empty strings, so days without a task
                            // come out blank.
                            sValues = new string[4 + (int.Parse(tsDays.TotalDays.ToString()) + 1) * 11];
                            for (iIndex = 0; iIndex < sValues.Length; iIndex++)
                            {
                                sValues[iIndex] = String.Empty;
                            }
                            sValues[0] = rs1.Fields["TASK_DESCRIPTION"].ToString();
                            // The previous-group fields take this group's values, so the following
                            // outer rows of the same group compare equal and skip the query; this
                            // inner loop has already placed their data.
                            sPreviousDescription = sValues[0].ToString();
                            sValues[1] = rs1.Fields["CHARGE"].ToString();
                            sPreviousCharge = sValues[1].ToString();
                            sValues[2] = rs1.Fields["CATEGORY"].ToString();
                            sPreviousCategory = sValues[2].ToString();
                            sValues[3] = rs1.Fields["NOTES"].ToString();
                            sPreviousNotes = sValues[3].ToString();
                            // Starting from MinValue makes the group's first task fill the row
                            // just built instead of starting another.
                            DateTime dtPreviousDate = DateTime.MinValue;
                            foreach(FieldCollection fc in rs1)
                            {
                                // iOffsetDays is the day of the range the task falls on, 0 for
                                // dtBegin. TASK_DATE is parsed in the current culture.
                                TimeSpan tsOffset = DateTime.Parse(fc["TASK_DATE"].ToString()) - dtBegin.Date;
                                int iOffsetDays= int.Parse(tsOffset.TotalDays.ToString());
                                // A second task of the group on the date just placed cannot share
                                // that day's slots, so the current row is stored and a fresh empty
                                // one begins. Because the query orders by date, same-date tasks
                                // arrive one after another.
                                if (DateTime.Parse(fc["TASK_DATE"].ToString()) == dtPreviousDate)
                                {
                                    arResults.Add(sValues);
                                    sValues = new string[4 + (int.Parse(tsDays.TotalDays.ToString()) + 1) * 11];
                                    for (int j = 0; j < sValues.Length; j++)
                                    {
                                        sValues[j] = String.Empty;
                                    }
                                    sValues[0] = rs1.Fields["TASK_DESCRIPTION"].ToString();
                                    sPreviousDescription = sValues[0].ToString();
                                    sValues[1] = rs1.Fields["CHARGE"].ToString();
                                    sPreviousCharge = sValues[1].ToString();
                                    sValues[2] = rs1.Fields["CATEGORY"].ToString();
                                    sPreviousCategory = sValues[2].ToString();
                                    sValues[3] = rs1.Fields["NOTES"].ToString();
                                    sPreviousNotes = sValues[3].ToString();
                                }
                                // Day d uses indexes 4 + d * 11 through 14 + d * 11. For d = 1,
                                // that is 15 for the elapsed time up to 25 for END_TIME_5.
                                sValues[3 + iOffsetDays * 11 + 1] = fc["ELAPSED_TIME"].ToString();
                                sValues[3 + iOffsetDays * 11 + 2] = fc["BEGIN_TIME_1"].ToString();
                                sValues[3 + iOffsetDays * 11 + 3] = fc["END_TIME_1"].ToString();
                                sValues[3 + iOffsetDays * 11 + 4] = fc["BEGIN_TIME_2"].ToString();
                                sValues[3 + iOffsetDays * 11 + 5] = fc["END_TIME_2"].ToString();
                                sValues[3 + iOffsetDays * 11 + 6] = fc["BEGIN_TIME_3"].ToString();
                                sValues[3 + iOffsetDays * 11 + 7] = fc["END_TIME_3"].ToString();
                                sValues[3 + iOffsetDays * 11 + 8] = fc["BEGIN_TIME_4"].ToString();
                                sValues[3 + iOffsetDays * 11 + 9] = fc["END_TIME_4"].ToString();
                                sValues[3 + iOffsetDays * 11 + 10] = fc["BEGIN_TIME_5"].ToString();
                                sValues[3 + iOffsetDays * 11 + 11] = fc["END_TIME_5"].ToString();
                                dtPreviousDate = DateTime.Parse(fc["TASK_DATE"].ToString());
                            }
                            // The row still being filled when the group's tasks run out is stored
                            // here, so every group with rows adds at least one result row.
                            arResults.Add(sValues);
                        }
                        if (rs1 != null)
                        {
                            if (rs1.State == (int)ConnectionState.Open)
                            {
                                rs1.Close();
                            }
                            rs1.Dispose();
                            rs1 = null;
                        }
                    }
                }
            }

            if (rs != null)
            {
                if (rs.State == (int)ConnectionState.Open)
                {
                    rs.Close();
                }
                rs.Dispose();
                rs = null;
            }

            TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            return arResults;
        }

        /// <summary>
        /// Stores a template as sSettings[0] for the name, followed by setting/value pairs. For
        /// example, {Weekly, Favorite, True, Days, 7} gives two rows under Weekly. The name's old
        /// rows are deleted first, so saving replaces the template. The array needs odd length;
        /// with even length, the last i + 1 falls outside it, and the exception is caught with the
        /// earlier pairs saved.
        /// </summary>
        public static void SaveReportTemplate(string[] sSettings)
        {
            string sSQL = string.Empty;
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                sSQL = "delete PTC_TEMPLATE where";
                sSQL = sSQL + " TEMPLATE_NAME='" + TaskDB.FormatForInsertion(sSettings[0]) + "'";
                cn.ExecuteNonQuery(sSQL);
                for (int i = 1; i < sSettings.Length; i = i + 2)
                {
                    sSQL = "insert into PTC_TEMPLATE (TEMPLATE_NAME, SETTING, VALUE) ";
                    sSQL = sSQL + "values ('" +
                        TaskDB.FormatForInsertion(sSettings[0]) + "','" +
                        TaskDB.FormatForInsertion(sSettings[i]) + "','" +
                        TaskDB.FormatForInsertion(sSettings[i + 1]) +
                        "')";
                    cn.ExecuteNonQuery(sSQL);
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Returns the names of templates with a Favorite setting whose value is the text True. If
        /// reading fails partway, the names read so far are returned.
        /// </summary>
        public static ArrayList GetFavoriteTemplates()
        {
            // build an arraylist of report names that 
            // are marked as a favorite
            ArrayList arFavorites = new ArrayList();
            string sTemplateName;
            Connection cn = new Connection();
            Recordset rs = new Recordset();
            try
            {
                cn.Open(TaskDB.DBName());
                rs = cn.Execute("select TEMPLATE_NAME from PTC_TEMPLATE where SETTING = 'Favorite' and VALUE = 'True'");
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        sTemplateName = fc["TEMPLATE_NAME"].ToString();
                        arFavorites.Add(sTemplateName);
                    }
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            return arFavorites;
        }

        /// <summary>
        /// Each template is stored as one row per setting, so the names are de-duplicated here by a
        /// linear search with exact string comparison, keeping first-seen order. The query has no
        /// ORDER BY.
        /// </summary>
        public static ArrayList GetTemplateList()
        {
            // build an arraylist of all distinct report names
            ArrayList arTemplateName = new ArrayList();
            string sTemplateName;
            bool bAlreadyThere = false;
            Connection cn = new Connection();
            Recordset rs = new Recordset();
            try
            {
                cn.Open(TaskDB.DBName());
                rs = cn.Execute("select TEMPLATE_NAME from PTC_TEMPLATE");
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        bAlreadyThere = false;
                        sTemplateName = fc["TEMPLATE_NAME"].ToString();
                        for (int i = 0; i < arTemplateName.Count && !bAlreadyThere; i++)
                        {
                            if ((string)arTemplateName[i] == sTemplateName)
                            {
                                bAlreadyThere = true;
                            }
                        }
                        if (!bAlreadyThere)
                        {
                            arTemplateName.Add(sTemplateName);
                        }
                    }
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            return arTemplateName;
        }

        /// <summary>
        /// Returns the setting/value pairs saved for sTemplateName as string[2] arrays, without the
        /// name itself. An unknown name gives an empty list; a failure returns the pairs read
        /// before it.
        /// </summary>
        public static ArrayList GetReportTemplate(string sTemplateName)
        {
            string[] sSetting = { string.Empty, string.Empty };
            ArrayList sSettings = new ArrayList();
            Connection cn = new Connection();
            Recordset rs = new Recordset();
            try
            {
                cn.Open(TaskDB.DBName());
                rs = cn.Execute("select SETTING, VALUE from " +
                                "PTC_TEMPLATE " +
                                "where TEMPLATE_NAME='" + TaskDB.FormatForInsertion(sTemplateName) + "'");
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        sSetting = new string[2];
                        sSetting[0] = fc["SETTING"].ToString();
                        sSetting[1] = fc["VALUE"].ToString();
                        sSettings.Add(sSetting);
                    }
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch (Exception)
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            return sSettings;
        }

        /// <summary>
        /// Removes every setting row of the named template. SaveReportTemplate begins with the same
        /// delete.
        /// </summary>
        public static void DeleteReportTemplate(string sTemplateName)
        {
            Connection cn = new Connection();
            try
            {
                cn.Open(TaskDB.DBName());
                string sSQL = "delete PTC_TEMPLATE where";
                sSQL = sSQL + " TEMPLATE_NAME='" + TaskDB.FormatForInsertion(sTemplateName) + "'";
                cn.ExecuteNonQuery(sSQL);
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
            catch
            {
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
            }
        }

        /// <summary>
        /// Reads the earliest TASK_DATE in the file sDataFile, which may be the live file or
        /// another one such as an archive. DateTime.MinValue comes back both for a file with no
        /// tasks and for any failure, so callers cannot tell those apart.
        /// </summary>
        public static DateTime GetOldestDate(string sDataFile)
        {
            DateTime dtOldest = DateTime.MinValue;
            Connection cn = new Connection();
            Recordset rs = new Recordset();
            try
            {
                cn.Open(sDataFile);
                rs = cn.Execute("select TASK_DATE from PTC_TASK order by TASK_DATE asc");
                if (!rs.EOF)
                {
                    dtOldest = DateTime.Parse(rs.Fields["TASK_DATE"].ToString());
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                // CloseConnection ignores its name argument, so this closes the sDataFile
                // connection even though DBName is passed.
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return dtOldest;
            }
            catch
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Mirrors GetOldestDate with a descending sort, so the first row holds the latest
        /// TASK_DATE. The same MinValue result covers both an empty file and a failure.
        /// </summary>
        public static DateTime GetNewestDate(string sDataFile)
        {
            DateTime dtNewest = DateTime.MinValue;
            Connection cn = new Connection();
            Recordset rs = new Recordset();
            try
            {
                cn.Open(sDataFile);
                rs = cn.Execute("select TASK_DATE from PTC_TASK order by TASK_DATE desc");
                if (!rs.EOF)
                {
                    dtNewest = DateTime.Parse(rs.Fields["TASK_DATE"].ToString());
                }
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return dtNewest;
            }
            catch
            {
                if (rs != null)
                {
                    if (rs.State == (int)ConnectionState.Open)
                    {
                        rs.Close();
                    }
                    rs.Dispose();
                    rs = null;
                }
                TaskDB.CloseConnection(ref cn, TaskDB.DBName());
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Adds the archive's rows dated dtBegin..dtEnd to the live file with their original
        /// TASK_ID, or the next free one when a live task has taken it since. Rows already in the
        /// live file are left in place. There is no catch, so any exception reaches the caller.
        /// </summary>
        public static void RestoreArchive(string sDBName, DateTime dtBegin, DateTime dtEnd)
        {
            Connection cn;
            Connection cn2;
            Recordset rs;
            string sCommand;
            string sValues;

            // Pull the task data
            cn = new Connection();
            cn.Open(sDBName);
            cn2 = new Connection();
            cn2.Open(TaskDB.DBName());
            // Source rows come from the archive through cn and are written through cn2 to the live
            // file. The range is inclusive at both ends.
            rs = cn.Execute("select * from PTC_TASK where TASK_DATE >= '" + dtBegin.ToShortDateString() +
                                "' and TASK_DATE <= '" + dtEnd.ToShortDateString() + "'");
            sCommand = "insert into PTC_TASK (" +
                "TASK_ID, " +
                "TASK_DATE, " +
                "TASK_DESCRIPTION, " +
                "CHARGE, " +
                "CATEGORY, " +
                "NOTES, " +
                "ELAPSED_TIME, " +
                "BEGIN_TIME_1, " +
                "END_TIME_1, " +
                "BEGIN_TIME_2, " +
                "END_TIME_2, " +
                "BEGIN_TIME_3, " +
                "END_TIME_3, " +
                "BEGIN_TIME_4, " +
                "END_TIME_4, " +
                "BEGIN_TIME_5, " +
                "END_TIME_5) ";
            sValues = string.Empty;
            // When the archive has no tasks in range, nothing is inserted, but both connections
            // are still closed below.
            if (rs.State == (int)ConnectionState.Open)
            {
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        string sID = fc["TASK_ID"].Value.ToString();
                        // GoToATask returns an array whose element 0 is null when no live task has
                        // this id; otherwise GetNextValue supplies the live maximum plus one. An
                        // archive id 12, when live ids run up to 40 and include 12, becomes 41.
                        // Both methods open their own connections to the live file while cn2 is
                        // open.
                        if (TaskDB.GoToATask(int.Parse(sID))[0] != null)
                            sID = TaskDB.GetNextValue().ToString();
                        sValues = "values (" +
                            TaskDB.FormatForInsertion(sID) +
                            ",'" +
                            DateTime.Parse(fc["TASK_DATE"].Value.ToString()).ToShortDateString() +
                            "','" +
                            TaskDB.FormatForInsertion(fc["TASK_DESCRIPTION"].Value.ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["CHARGE"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["CATEGORY"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["NOTES"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["ELAPSED_TIME"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_1"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_1"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_2"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_2"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_3"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_3"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_4"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_4"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_5"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_5"].ToString()) +
                            "')";
                        cn2.ExecuteNonQuery(sCommand + sValues);
                    }
                }
            }
            if (rs.State == (int)ConnectionState.Open)
            {
                rs.Close();
            }
            rs.Dispose();
            rs = null;
            TaskDB.CloseConnection(ref cn, sDBName);
            TaskDB.CloseConnection(ref cn2, TaskDB.DBName());

        }

        /// <summary>
        /// Moves tasks dated dtBegin through dtEnd out of the live file into sDBName. Each row is
        /// inserted there with its date reparsed; after both connections close, it is deleted from
        /// the live file by id through Delete. The archive is created when missing and appended to
        /// when present. With no catch, a failure while copying reaches the caller before any live
        /// row is deleted.
        /// </summary>
        public static void ArchiveDatabase(string sDBName, DateTime dtBegin, DateTime dtEnd)
        {
            Connection cn;
            Connection cn2;
            Recordset rs;
            string sCommand;
            string sValues;
            ArrayList arIDCol = new ArrayList();
            int i;

            TaskDB.CreateDatabase(sDBName);
            cn = new Connection();
            cn2 = new Connection();
            cn.Open(sDBName);
            cn2.Open(TaskDB.DBName());

            // Pull the task data within the range
            rs = cn2.Execute("select * from PTC_TASK where TASK_DATE >= '" + dtBegin.ToShortDateString() +
                            "' and TASK_DATE <= '" + dtEnd.ToShortDateString() + "'");
            sCommand = "insert into PTC_TASK (" +
                "TASK_ID, " +
                "TASK_DATE, " +
                "TASK_DESCRIPTION, " +
                "CHARGE, " +
                "CATEGORY, " +
                "NOTES, " +
                "ELAPSED_TIME, " +
                "BEGIN_TIME_1, " +
                "END_TIME_1, " +
                "BEGIN_TIME_2, " +
                "END_TIME_2, " +
                "BEGIN_TIME_3, " +
                "END_TIME_3, " +
                "BEGIN_TIME_4, " +
                "END_TIME_4, " +
                "BEGIN_TIME_5, " +
                "END_TIME_5) ";
            sValues = string.Empty;
            if (rs.State == (int)ConnectionState.Open)
            {
                if (!rs.EOF)
                {
                    foreach (FieldCollection fc in rs)
                    {
                        sValues = "values (" +
                            TaskDB.FormatForInsertion(fc["TASK_ID"].Value.ToString()) +
                            ",'" + DateTime.Parse(fc["TASK_DATE"].Value.ToString()).ToShortDateString() +
                            "','" +
                            TaskDB.FormatForInsertion(fc["TASK_DESCRIPTION"].Value.ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["CHARGE"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["CATEGORY"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["NOTES"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["ELAPSED_TIME"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_1"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_1"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_2"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_2"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_3"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_3"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_4"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_4"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["BEGIN_TIME_5"].ToString()) +
                            "','" +
                            TaskDB.FormatForInsertion(fc["END_TIME_5"].ToString()) +
                            "')";
                        cn.ExecuteNonQuery(sCommand + sValues);
                        // Ids are collected here and deleted from the live file only after the
                        // recordset and both connections are closed.
                        arIDCol.Add(fc["TASK_ID"].ToString());
                    }
                }
            }
            if (rs.State == (int)ConnectionState.Open)
            {
                rs.Close();
            }
            rs.Dispose();
            rs = null;
            TaskDB.CloseConnection(ref cn, sDBName);
            TaskDB.CloseConnection(ref cn2, TaskDB.DBName());
            // Delete removes every live row with the id and catches its own errors, so a failed
            // delete leaves that task in the live file as well as in the archive.
            for (i = 0; i < arIDCol.Count; i++)
            {
                TaskDB.Delete(int.Parse(arIDCol[i].ToString()));
            }

        }

    }

}
