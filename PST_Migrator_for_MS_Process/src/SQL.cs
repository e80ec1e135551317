/*
 * Holds one SQL Server connection, built from a server and database name, and runs query text over
 * it. ODB_OpenConnection must come before EX_Query, XYQuery or Ex_NonQuery, since all of them use
 * the connection field, which is null until then. The connection string is built at open time, so
 * changes to ConnectionTimeout or TrustedConnection apply only to the next open. XYQuery turns an
 * X/Y result set into points, and Ex_NonQuery logs failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;

namespace PST_Migrator_for_MS_Process
{
    public class SQL
    {
        private SqlConnection sqlConnection;

        private int adOpenStatic = 3;
        private int adLockOptimistic = 3;
        private int adUseClient = 3;
        private int connectionTimeout = 0;
        private string trustedConnection = "yes";
        private string SQLServer = "";
        private string SQLDB = "";

        public SQL(string sqlServer, string sqlDB)
        {
            SQLServer = sqlServer;
            SQLDB = sqlDB;
        }

        public void ODB_OpenConnection()
        {

            // A connection timeout of 0 makes SqlClient wait indefinitely for the server.
            sqlConnection = new SqlConnection("Trusted_Connection=" + trustedConnection + ";Server=" + SQLServer + ";database=" + SQLDB + ";connection timeout=" + connectionTimeout.ToString());
            sqlConnection.Open();

        }

        public void ODB_CloseConnection()
        {
            sqlConnection.Close();

        }

        /// <summary>
        /// Returns an open reader that the caller must close. While it is open, this connection
        /// cannot run another command, because the string does not enable multiple active result
        /// sets.
        /// </summary>
        public SqlDataReader EX_Query(string strQuery)
        {
            SqlCommand command = new SqlCommand(strQuery, sqlConnection);

            return command.ExecuteReader();


        }

        /// <summary>
        /// Expects columns named X and Y, parsed from text with the current culture. A row becomes
        /// a point only when its Y differs from the previous row's Y, and the previous value starts
        /// at 0. For Y values 0, 5, 5, 3, only the second and fourth rows are kept. With XisDates,
        /// X is converted to a DateTime and its tick count becomes the point's X.
        /// </summary>
        public List<PointF> XYQuery(string strQuery, bool XisDates)
        {
            SqlCommand command = new SqlCommand(strQuery, sqlConnection);

            SqlDataReader sqlReader = command.ExecuteReader();

            List<PointF> pointList = new List<PointF>();
            float prevYValue = 0f;
            // The reader is closed even when a row fails to parse, so the connection stays usable.
            try
            {
                while (sqlReader.Read())
                {
                    if (prevYValue != (float.Parse(sqlReader["Y"].ToString())))
                    {
                        if (XisDates)
                        {
                            DateTime initialDateTime = System.Convert.ToDateTime(sqlReader["X"].ToString());
                            pointList.Add(SetPoint(initialDateTime.Ticks, float.Parse(sqlReader["Y"].ToString())));
                        }
                        else
                        {
                            pointList.Add(SetPoint(float.Parse(sqlReader["X"].ToString()), float.Parse(sqlReader["Y"].ToString())));
                        }

                    }
                    // Updated for every row, including skipped ones, so a run of equal Y values
                    // keeps only its first row.
                    prevYValue = float.Parse(sqlReader["Y"].ToString());

                }
            }
            finally
            {
                sqlReader.Close();
            }

            return pointList;
        }

        public PointF SetPoint(float X, float Y)
        {
            return new PointF
            {
                X = X,
                Y = Y
            };

        }

        /// <summary>
        /// Failures go to Program.WriteLogEntry with the exception message and source, so the
        /// caller gets no signal that the statement failed.
        /// </summary>
        public void Ex_NonQuery(string strQuery)
        {
            try
            {
                SqlCommand command = new SqlCommand(strQuery, sqlConnection);

                command.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                Program.WriteLogEntry(Program.settings.LogFilePath, ex.Message, ex.Source, 8);
            }
        }


        public int AdOpenStatic
        {
            get { return adOpenStatic; }
            set { adOpenStatic = value; }
        }

        public int AdLockOptimistic
        {
            get { return adLockOptimistic; }
            set { adLockOptimistic = value; }
        }

        public int AdUseClient
        {
            get { return adUseClient; }
            set { adUseClient = value; }
        }

        public int ConnectionTimeout
        {
            get { return connectionTimeout; }
            set { connectionTimeout = value; }
        }

        public string TrustedConnection
        {
            get { return trustedConnection; }
            set { trustedConnection = value; }
        }

    }
}
