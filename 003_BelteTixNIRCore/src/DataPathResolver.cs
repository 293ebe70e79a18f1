/*
 * Works out the folders where the application keeps its database, images and logs, and then
 * creates the database folder. All of this runs once, in the static constructor. A
 * network-deployed install points all four directories at the deployment's data directory.
 * Otherwise the base folder is the common application data folder, then the assembly's company,
 * then the product name, with one subfolder each for the database, images and logs. Each instance
 * only pairs a file name with the shared database directory.
 */
using System;
using System.CodeDom.Compiler;
using System.Deployment.Application;
using System.IO;
using System.Reflection;
using System.Windows;
using NLog;

namespace BelteTix.NIR.Core
{
    public class DataPathResolver
    {
        private static readonly Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private const string DbDirectoryName= "Database";
        private const string ImageDirectoryName = "Images";
        private const string LogDirectoryName = "Logs";
        private const string ProductName = "NIR";

        /// <summary>
        /// Reads the company from the executing assembly's AssemblyCompanyAttribute and returns an
        /// empty string when the attribute is missing.
        /// </summary>
        private static string AssemblyCompany
        {
            get
            {
                var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                    return "";

                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        /// <summary>
        /// Runs once, before the type is first used. Any exception thrown here, such as a rethrow
        /// from CreateDataDir, reaches callers wrapped in a TypeInitializationException.
        /// </summary>
        static DataPathResolver()
        {
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                DbDirectory = ApplicationDeployment.CurrentDeployment.DataDirectory;
                BaseDirectory = DbDirectory;
                ImageDirectory = DbDirectory;
                LogDirectory = DbDirectory;
            }
            else
            {
                BaseDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    AssemblyCompany, ProductName);
                DbDirectory = Path.Combine(BaseDirectory, DbDirectoryName);
                ImageDirectory = Path.Combine(BaseDirectory, ImageDirectoryName);
                LogDirectory = Path.Combine(BaseDirectory, LogDirectoryName);
            }

            // Only the database directory is created here. The image and log directories are
            // computed but never created.
            CreateDataDir();
        }

        /// <summary>
        /// A null file name throws at construction, so FilePath never combines with null.
        /// </summary>
        public DataPathResolver(string filename)
        {
            FileName = filename ?? throw new ArgumentNullException(nameof(filename));
        }

        public static string DbDirectory { get; set; }
        public static string ImageDirectory { get; set; }
        public static string LogDirectory { get; set; }
        public static string BaseDirectory { get; set; }

        /// <summary>
        /// Combined on every read, so a later change to the static DbDirectory changes the path
        /// that every existing instance returns.
        /// </summary>
        public string FilePath => Path.Combine(DbDirectory, FileName); 

        /// <summary>
        /// Does nothing if the directory exists. Otherwise it creates it, logs at debug level, and
        /// logs and rethrows any failure.
        /// </summary>
        private static void CreateDataDir()
        {
            try
            {
                if (Directory.Exists(DbDirectory)) return;
                Directory.CreateDirectory(DbDirectory);
                Log.Debug("Creating new database directory {0}.", DbDirectory);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred attempting to create a database directory.");
                throw;
            }
        }

        public string FileName { get; set; }
    }
}
