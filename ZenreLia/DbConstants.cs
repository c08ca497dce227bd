/*
 * Resolves the local SQLite file path: a fixed file name inside the per-user local application
 * data folder.
 */
using System;
using System.IO;

namespace ZenreLia
{
    public static class DbConstants
    {
        static string DBFileName = "Courses2.db3";
        public static string DatabasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DBFileName);
    }
}
