/*
 * Gives shared access to two SQLite databases, one static and one dynamic. Each is opened on the
 * first use of its property and then reused for the rest of the run.
 */
using System;
using UnityEngine;

internal class LocalDataBase
{
    private static SqliteDatabase dynamicdb; // 动态
    private static SqliteDatabase staticdb; // 静态
    public static SqliteDatabase Dynamicdb
    {
        get
        {
            if (dynamicdb == null)
            {
                dynamicdb = new SqliteDatabase("dynamic_db.sqlite");
            }
            return dynamicdb;
        }
    }
    public static SqliteDatabase Staticdb
    {
        get
        {
            if (staticdb == null)
            {
                staticdb = new SqliteDatabase("static_db.sqlite");
            }
            return staticdb;
        }
    }
    /// <summary>
    /// Any DataBaseName other than staticdb maps to the dynamic database. GetDatabaseName repeats
    /// the file names used by the properties, so both must change together.
    /// </summary>
    public static SqliteDatabase GetDatabase(DataBaseName dbName)
    {
        if (dbName.Equals(DataBaseName.staticdb))
        {
            return Staticdb;
        }
        else
        {
            return Dynamicdb;
        }
    }
    public static string GetDatabaseName(DataBaseName dbName)
    {
        if (dbName.Equals(DataBaseName.staticdb))
        {
            return "static_db.sqlite";
        }
        else
        {
            return "dynamic_db.sqlite";
        }
    }
}
