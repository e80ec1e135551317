/*
 * Runs raw SQL text on the shared sqlConn connection and prints how long each call took to the
 * debug output. EX_Query hands back an open reader. XYQuery reads the first two columns of every
 * row into PointF values, and Ex_NonQuery runs a command with no result. The connection must
 * already be open before any of these is called.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;

namespace PST_Migrator_for_MS_Process;

public partial class SQL
{
    public void ODB_OpenConnection()
    {
    }

    public void ODB_CloseConnection()
    {
    }

    /// <summary>
    /// The reader is returned still open. The caller must dispose it before sqlConn can run another
    /// command, unless multiple active result sets are enabled.
    /// </summary>
    public SqlDataReader EX_Query(string strQuery)
    {
        SqlCommand sqlCommand = new SqlCommand(strQuery, sqlConn);
        // CommandTimeout is in seconds, and 0 means wait without limit.
        sqlCommand.CommandTimeout = ConnectionTimeout;
        // The timing covers only ExecuteReader, not reading the rows.
        long lStartTick = System.Environment.TickCount;
        SqlDataReader dataReader = sqlCommand.ExecuteReader();
        long lTimeDifference = System.Environment.TickCount - lStartTick;
        Debug.Print("SQL (ms):" + lTimeDifference);
        return dataReader;
    }

    public List<System.Drawing.PointF> XYQuery(string strQuery, bool XisDates)
    {
        SqlCommand sqlCommand = new SqlCommand(strQuery, sqlConn);
        long lStartTick = System.Environment.TickCount;
        SqlDataReader dataReader = sqlCommand.ExecuteReader();
        long lTimeDifference = System.Environment.TickCount - lStartTick;
        Debug.Print("SQL (ms):" + lTimeDifference);
        List<System.Drawing.PointF> pFList = new List<System.Drawing.PointF>();
        float X;
        float Y;

        while ((dataReader.Read()))
        {
            // With XisDates set, the values are unboxed straight to float, so both columns must
            // come back as SQL real or InvalidCastException is thrown. The other branch uses
            // Convert.ToSingle, which also accepts int, decimal and similar types.
            if (XisDates)
            {
                X = (float)dataReader[0];
                Y = (float)dataReader[1];
                pFList.Add(SetPoint(X, Y));
            }
            else
            {
                X = Convert.ToSingle(dataReader[0]);
                Y = Convert.ToSingle(dataReader[1]);
                pFList.Add(SetPoint(X, Y));
            }
        }
        return pFList;
    }

    public System.Drawing.PointF SetPoint(float X, float Y)
    {
        System.Drawing.PointF pf = new System.Drawing.PointF(X, Y);
        return pf;
    }

    public void Ex_NonQuery(string strQuery)
    {
        // No CommandTimeout is set here, so the SqlCommand default of 30 seconds applies.
        SqlCommand sqlCommand = new SqlCommand(strQuery, sqlConn);
        long lStartTick = System.Environment.TickCount;
        sqlCommand.ExecuteNonQuery();
        long lTimeDifference = System.Environment.TickCount - lStartTick;
        Debug.Print("SQL (ms):" + lTimeDifference);
    }


    public int AdOpenStatic { get; set; }

    public int AdLockOptimistic { get; set; }

    public int AdUseClient { get; set; }

    public int ConnectionTimeout { get; set; }

    public string TrustedConnection { get; set; }
}
